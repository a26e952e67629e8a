namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test
{
    /// <summary>
    /// The step a linearity test is at; a new test awaits the confirmation of its settings.
    /// </summary>
    public enum LinearityTestState
    {
        AwaitingSettingsConfirmation,
        SettingsConfirmed,
        SwitchingMode,
        NoModeManagerModeErrorState,
        AwaitingPanEmptyConfirmation,
        Zeroing,
        AwaitingEmptyStability,
        AwaitingEmptyTakeoverRequest,
        AwaitingEmptyTakeoverStability,
        AwaitingTestWeightLoad,
        AwaitingTestWeightTakeoverRequest,
        AwaitingTestWeightLoadStability,
        AwaitingPreload,
        AwaitingPreloadMove,
        AwaitingPreloadWeightTakeoverRequest,
        AwaitingPreloadStability,
        TareAfterPreload,
        Taring,
        AwaitingUnload,
        Acknowledge,
        ReadyToFinish,
        Finished
    }
}
