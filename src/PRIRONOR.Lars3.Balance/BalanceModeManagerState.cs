namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The step a mode switch has reached, reported to the activity that asked for it.
    /// </summary>
    public enum BalanceModeManagerState
    {
        BestModelActivation,
        Done,
        Finished,
        NotSwitching,
        Ready,
        SentResetInTennsMode,
        Success,
        SwitchingBestModelActivation,
        SwitchingMode,
        SwitchingToDefaultMode,
        SwitchingToWeighingMode,
        WaitingForBalanceReconnect,
        WaitingForSwitch,
        ApprovalRequired,
        AwaitingModeSwitch,
        BalanceError,
        ChangeOngoing,
        Changed,
        Confirm,
        Idle,
        InManualMode,
        ModeActionSuccess,
        SetBalanceModeFailed,
        StandbyMode,
        StepMode,
        Succeeded,
        Successful,
        Switched,
        Switching,
        SwitchingToServiceMode,
        Adjust,
        AwaitingApprovedSwitching,
        AwaitingExecution,
        Closed
    }
}
