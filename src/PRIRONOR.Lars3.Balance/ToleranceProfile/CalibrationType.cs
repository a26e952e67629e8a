namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
    /// <summary>
    /// Who made a calibration.
    /// </summary>
    public enum CalibrationType
    {
        Internal,
        External
    }
}
