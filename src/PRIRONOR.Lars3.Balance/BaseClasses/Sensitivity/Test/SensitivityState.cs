namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test
{
    /// <summary>
    /// The step a sensitivity test is at.
    /// </summary>
    public enum SensitivityState
    {
        AwaitingBalanceMode,
        AwaitingEmptyStability,
        AwaitingEmptyTakeoverRequest,
        AwaitingLoad,
        AwaitingLoadStability,
        AwaitingPanEmpty,
        AwaitingPanEmptyConfirmation,
        AwaitingSettingsConfirmation,
        AwaitingUnload,
        AwaitingWeightTakeoverRequest,
        AwaitingWeightTakeoverRequestNoValidWeight,
        AwaitingWeightTakeoverRequestTimed,
        AwaitingWithoutWeightStability,
        AwaitingWithoutWeightTakeoverRequest,
        AwaitingWithoutWeightTakeoverRequestTimed,
        ConfirmTestSettings,
        Error,
        Exiting,
        Finished,
        Initializing,
        NotStarted,
        ReadyToFinish,
        SettingsConfirmed,
        SwitchingMode,
        Testing,
        Zeroing
    }
}
