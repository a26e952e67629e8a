namespace PRIRONOR.Lars3.Balance.Inspection
{
    /// <summary>
    /// The step the clear counter activity is at.
    /// </summary>
    public enum ClearCounterState
    {
        Ready,
        Downloading,
        Error,
        ReadyToFinish
    }
}
