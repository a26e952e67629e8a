using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser
{
    /// <summary>
    /// An external user sensitivity adjustment whose steps wait for the operator: while
    /// IsWaitingToContinue is set, Continue releases the next step.
    /// </summary>
    public interface IExternalUserSensitivityAdjustmentWithStepControl : IOemExtUserSensitivityBaseAdjustment
    {
        bool IsWaitingToContinue { get; }

        Task Continue();

        /// <summary>Clears the waiting flag before a new run.</summary>
        void Initialize();
    }
}
