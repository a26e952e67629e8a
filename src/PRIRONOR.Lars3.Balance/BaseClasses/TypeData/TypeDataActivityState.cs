namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    /// <summary>
    /// The step the type data activity is at.
    /// </summary>
    public enum TypeDataActivityState
    {
        AwaitingModeSwitch,
        AwaitingSelection,
        BalanceBusy,
        BalanceBusyFinished,
        BalanceModeLocalMode,
        BalanceModeSwitched,
        ClusterCodeMismatch,
        DownloadFailed,
        Downloading,
        Finished,
        Initializing,
        QualityCodeMismatch,
        ReadyToFinish,
        Selected,
        SwitchingMode,
        Opening,
        Closing
    }
}
