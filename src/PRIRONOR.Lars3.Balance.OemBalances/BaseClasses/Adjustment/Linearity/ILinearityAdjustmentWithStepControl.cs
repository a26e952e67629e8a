using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Linearity
{
    /// <summary>
    /// A linearity adjustment whose steps wait for the operator: while IsWaitingToContinue is set,
    /// Continue releases the next step. The reference weight is sent in the definition unit.
    /// </summary>
    public interface ILinearityAdjustmentWithStepControl : ILinearityBaseAdjustment
    {
        bool IsWaitingToContinue { get; }

        Unit DefinitionUnit { get; set; }

        Task Continue();

        /// <summary>Clears the waiting flag before a new run.</summary>
        void Initialize();
    }
}
