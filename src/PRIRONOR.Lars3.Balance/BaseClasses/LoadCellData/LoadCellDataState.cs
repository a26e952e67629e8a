namespace PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData
{
    /// <summary>
    /// The step of loading load-cell data into the balance.
    /// </summary>
    public enum LoadCellDataState
    {
        None,
        Downloading,
        SwitchingMode,
        AwaitingApprovedModeSwitch,
        Ready,
        Loading,
        Success,
        ErrorLoading,
        Error,
        Finished
    }
}
