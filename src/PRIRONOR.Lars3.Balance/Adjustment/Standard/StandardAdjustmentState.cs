namespace PRIRONOR.Lars3.Balance.Adjustment.Standard
{
    /// <summary>
    /// The step a standard adjustment is at.
    /// </summary>
    public enum StandardAdjustmentState
    {
        Activated,
        AwaitingSettingsConfirmation,
        Canceled,
        CreatingRecordFiles,
        Error,
        Extra_NotStarted,
        Failed,
        Finished,
        Idle,
        InProgress,
        Measuring,
        ReadingLoadSignal,
        ReadyForWeighing,
        ReadyToFinish,
        RepeatRequiredUserSupervisor,
        RequiredStepIsNotAccessible,
        ReturningToOldMode,
        Setting,
        SettingsConfirmed,
        StandardWeightApplied,
        StandardWeightRemoved,
        SwitchingMode,
        SwitchingModes,
        TareApplied,
        WaitingForStandardWeight,
        WeighingDone
    }
}
