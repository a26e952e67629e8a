namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.TerminalTest
{
    /// <summary>
    /// Steps of the terminal test activity; it starts in Initialized.
    /// </summary>
    public enum ActivityState
    {
        Initialized,
        RunningTest,
        TestNotSupported,
        ReadyToFinish
    }
}
