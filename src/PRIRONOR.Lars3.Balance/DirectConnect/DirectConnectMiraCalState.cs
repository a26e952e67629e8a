namespace PRIRONOR.Lars3.Balance.DirectConnect
{
    /// <summary>
    /// The step the direct connection to the calibration server is at.
    /// </summary>
    public enum DirectConnectMiraCalState
    {
        AwaitingServiceStart,
        BalanceModeSwitched,
        Finished,
        MiraCalListUpdateAvailable,
        MiraCalListUpdated,
        Pending,
        RestartPending,
        ServiceIssueFoundServiceActive,
        ServiceIssueFoundServiceInactive,
        ServiceStarted,
        SoftVerificationFailed,
        StartingService,
        SwitchingBalanceMode,
        VerificationFailed,
        Verifying
    }
}
