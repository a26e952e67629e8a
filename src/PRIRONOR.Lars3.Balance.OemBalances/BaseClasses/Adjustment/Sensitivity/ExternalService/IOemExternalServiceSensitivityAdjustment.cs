using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalService
{
    /// <summary>
    /// The sensitivity adjustment of an OEM balance in service mode with an external weight.
    /// </summary>
    public interface IOemExternalServiceSensitivityAdjustment : ISensitivityAdjustmentBase
    {
    }
}
