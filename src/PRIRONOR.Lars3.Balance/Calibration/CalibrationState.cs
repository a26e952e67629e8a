namespace PRIRONOR.Lars3.Balance.Calibration
{
    /// <summary>
    /// The step the calibration activity is at.
    /// </summary>
    public enum CalibrationState
    {
        AwaitingCalibrationPerformedConfirmation,
        AwaitingCompleteCalibrationDataConfirmation,
        AwaitingControlCalibrationDataConfirmation,
        AwaitingEditExistingCalibrationConfirmation,
        AwaitingFilterSettingsConfirmation,
        AwaitingLoadingCalibrationDataConfirmation,
        AwaitingMinWeighValidationConfirmation,
        AwaitingNewCalibrationConfirmation,
        AwaitingNewFilterSetConfirmation,
        AwaitingNoDataFoundConfirmation,
        AwaitingSaveServiceToleranceProfile,
        AwaitingSelectionConfirmation,
        AwaitingStart,
        AwaitingWrongSelectionConfirmation,
        Finished,
        ReadyToFinish,
        SwitchingMode,
        WaitForFinish
    }
}
