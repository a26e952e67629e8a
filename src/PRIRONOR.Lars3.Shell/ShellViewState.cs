namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// Whether the shell accepts the user's commands (Idle) or waits for a step to end (Locked).
    /// </summary>
    public enum ShellViewState
    {
        Locked,
        Idle
    }
}
