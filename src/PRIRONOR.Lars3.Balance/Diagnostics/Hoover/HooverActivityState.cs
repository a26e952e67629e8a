namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// The states of a Hoover run: those of the core's state machine (Initial to Finished) and
    /// those the Hoover activities show around it.
    /// </summary>
    public enum HooverActivityState
    {
        Initial,
        ReadEarom,
        NextEaromCommand,
        PrepareStartDelay,
        WaitStartDelay,
        StartHoover,
        RunHoover,
        StopHoover,
        Finished,
        NotRunning,
        Starting,
        Initializing,
        PreStart,
        Idle,
        NoErrors,
        Error,
        UnloadError,
        UserInteractionRequiredActivityFinish,
        HooverCsvExport,
        CheckCompleted
    }
}
