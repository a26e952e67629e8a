namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.TerminalTest
{
    /// <summary>
    /// Steps of the terminal test activity.
    /// </summary>
    public enum ActivityState
    {
        WaitingForStart,
        RunningTest,
        TestNotSupported,
        ReadyToFinish
    }
}
