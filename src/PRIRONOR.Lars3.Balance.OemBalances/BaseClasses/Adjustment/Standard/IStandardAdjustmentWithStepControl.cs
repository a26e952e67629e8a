using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Standard
{
    /// <summary>
    /// A standard adjustment whose steps wait for the operator: while IsWaitingToContinue is set,
    /// Continue releases the next step.
    /// </summary>
    public interface IStandardAdjustmentWithStepControl : IStandardAdjustment
    {
        bool IsWaitingToContinue { get; }

        Task Continue();

        /// <summary>Clears the waiting flag before a new run.</summary>
        void Initialize();
    }
}
