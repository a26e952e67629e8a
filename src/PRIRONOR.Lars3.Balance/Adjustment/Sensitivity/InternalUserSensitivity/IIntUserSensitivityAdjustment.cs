using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalUserSensitivity
{
    /// <summary>
    /// The sensitivity adjustment with the built-in weight in user mode.
    /// </summary>
    public interface IIntUserSensitivityAdjustment : ISensitivityAdjustmentBase
    {
    }
}
