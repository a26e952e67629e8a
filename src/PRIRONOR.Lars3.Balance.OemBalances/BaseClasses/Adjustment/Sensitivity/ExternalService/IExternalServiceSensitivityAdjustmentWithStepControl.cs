using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalService
{
    /// <summary>
    /// An external service sensitivity adjustment whose steps wait for the operator: while
    /// IsWaitingToContinue is set, Continue releases the next step.
    /// </summary>
    public interface IExternalServiceSensitivityAdjustmentWithStepControl : IOemExternalServiceSensitivityAdjustment
    {
        bool IsWaitingToContinue { get; }

        Task Continue();

        /// <summary>Clears the waiting flag before a new run.</summary>
        void Initialize();
    }
}
