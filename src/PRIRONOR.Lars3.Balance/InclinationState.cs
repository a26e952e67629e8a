namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// How the balance reports its levelling.
    /// </summary>
    public enum InclinationState
    {
        Unknown,
        Bad,
        EnvironmentMode,
        Level,
        Levelled,
        No,
        Normal,
        NotAvailable,
        NotSupported,
        NotWithinTolerance,
        OK,
        Off,
        Offline,
        Ok,
        OutOfRange,
        Tolerance,
        Unavailable,
        Unlevel,
        XP7NotSupported,
        Yes
    }
}
