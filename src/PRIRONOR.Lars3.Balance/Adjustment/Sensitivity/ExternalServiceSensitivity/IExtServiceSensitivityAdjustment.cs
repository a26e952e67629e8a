using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity
{
    /// <summary>
    /// The sensitivity adjustment with the external weight in service mode.
    /// </summary>
    public interface IExtServiceSensitivityAdjustment : ISensitivityAdjustmentBase
    {
    }
}
