namespace PRIRONOR.Lars3.Balance.History
{
    /// <summary>
    /// The step of reading the change history.
    /// </summary>
    public enum ChangeHistoryState
    {
        NotRead,
        SwitchingMode,
        AwaitingApprovedModeSwitch,
        Reading,
        UpToDate
    }
}
