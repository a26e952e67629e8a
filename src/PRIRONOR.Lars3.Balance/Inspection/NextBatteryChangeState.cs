namespace PRIRONOR.Lars3.Balance.Inspection
{
    /// <summary>
    /// The step the next battery change activity is at.
    /// </summary>
    public enum NextBatteryChangeState
    {
        Downloading,
        Editing,
        Error,
        Finished
    }
}
