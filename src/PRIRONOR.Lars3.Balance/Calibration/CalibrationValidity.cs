namespace PRIRONOR.Lars3.Balance.Calibration
{
    /// <summary>
    /// Whether a calibration is valid with the current weighing settings.
    /// </summary>
    public enum CalibrationValidity
    {
        Valid,
        Invalid,
        Expired
    }
}
