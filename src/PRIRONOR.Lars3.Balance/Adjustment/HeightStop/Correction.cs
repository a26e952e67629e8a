namespace PRIRONOR.Lars3.Balance.Adjustment.HeightStop
{
    /// <summary>
    /// Which way the height stop has to be corrected.
    /// </summary>
    public enum Correction
    {
        NoCorrection,
        Up,
        Down
    }
}
