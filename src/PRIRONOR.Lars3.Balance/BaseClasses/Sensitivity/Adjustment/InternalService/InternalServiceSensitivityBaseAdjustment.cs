using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.InternalService
{
    /// <summary>
    /// The sensitivity adjustment with the built-in weights in service mode: XP0624 without a
    /// weight. The balance reports each step as "XP0624 B step kind unit weight correction" with
    /// an empty weight (read by <see cref="SensitivityAdjustmentBase"/>) and ends with "XP0624 A".
    /// The balance families bind it with a class of their own.
    /// </summary>
    public abstract class InternalServiceSensitivityBaseAdjustment : SicsServiceSensitivityAdjustmentBase, IIntServiceSensitivityAdjustment
    {
        protected InternalServiceSensitivityBaseAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
            : base(sicsClient, balance, balanceModeManager)
        {
        }
    }
}
