using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity
{
    /// <summary>
    /// The sensitivity adjustment with the built-in weight in service mode.
    /// </summary>
    public interface IIntServiceSensitivityAdjustment : ISensitivityAdjustmentBase
    {
    }
}
