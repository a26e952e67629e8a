namespace PRIRONOR.Lars3.Balance.LoadData
{
    /// <summary>
    /// The step loading the load cell data is at.
    /// </summary>
    public enum LoadCellDataState
    {
        AwaitBalanceIsReady,
        AwaitingApprovedModeSwitch,
        AwaitingFileName,
        AwaitingFinishLoadFile,
        AwaitingLoadFileConfirmation,
        AwaitingWrongFileTypeConfirmation,
        AwaitingWrongIdConfirmation,
        FileIsOpen,
        FileLoadedToDevice,
        Finished,
        LoadedWithWarnings,
        None,
        NotPossibleToContinue,
        ReadyToFinish,
        SwitchingMode
    }
}
