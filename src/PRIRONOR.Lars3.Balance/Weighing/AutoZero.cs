namespace PRIRONOR.Lars3.Balance.Weighing
{
    /// <summary>
    /// Whether automatic zero tracking is on.
    /// </summary>
    public enum AutoZero
    {
        Off,
        On,
        OFF,
        ON
    }
}
