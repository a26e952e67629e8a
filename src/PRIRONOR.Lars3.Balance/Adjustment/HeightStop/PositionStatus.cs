namespace PRIRONOR.Lars3.Balance.Adjustment.HeightStop
{
    /// <summary>
    /// Where the height stop is.
    /// </summary>
    public enum PositionStatus
    {
        OutsideTolerance,
        WithinTolerance
    }
}
