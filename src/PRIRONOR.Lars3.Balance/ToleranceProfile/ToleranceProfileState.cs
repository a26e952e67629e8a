namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
    /// <summary>
    /// The step the tolerance profile activity is at.
    /// </summary>
    public enum ToleranceProfileState
    {
        AwaitingConnectionErrorConfirmation,
        AwaitingEditToleranceProfileFinishConfirmation,
        AwaitingFilterSettingsConfirmation,
        AwaitingGenerateMinWeighDataConfirmation,
        AwaitingLoadingToleranceProfileToBalanceConfirmation,
        AwaitingMinWeighValidationConfirmation,
        AwaitingNewToleranceProfileCreationConfirmation,
        AwaitingNewToleranceProfileSelectionConfirmation,
        AwaitingNoDataFoundConfirmation,
        AwaitingNoMasterFileDataFoundConfirmation,
        AwaitingStart,
        AwaitingToleranceProfileCalibrationSelectionConfirmation,
        AwaitingToleranceProfileFilterSettingsConfirmation,
        AwaitingToleranceProfileSelectionConfirmation,
        AwaitingToleranceProfileWithoutCalibrationConfirmation,
        AwaitingWithoutMinweighConfirmation,
        AwaitingWrongSelectionConfirmation,
        Error,
        Finished,
        InResetMode,
        NoDataFound,
        ReadyToFinish,
        StartAgain,
        SwitchingMode,
        TestMinWeighInternalConfirmantion,
        WaitForFinish
    }
}
