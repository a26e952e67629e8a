using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.InternalService;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The sensitivity adjustment of the laboratory balance with its built-in weights in service
    /// mode, as the base class runs it.
    /// </summary>
    public class InternalServiceSensitivityAdjustment : InternalServiceSensitivityBaseAdjustment
    {
        public InternalServiceSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
            : base(sicsClient, balance, balanceModeManager)
        {
        }
    }
}
