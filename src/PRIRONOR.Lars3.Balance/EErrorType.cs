namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The reason an adjustment or test ended without success.
    /// </summary>
    public enum EErrorType
    {
        None,
        NoError,
        Unknown,
        Aborted,
        AdjustmentError,
        AdjustmentNotAvailable,
        AdjustmentWeightOfTolerance,
        BadOperatorSequence,
        BalanceNotTaredWithPrescribedWeight,
        BuiltinWeightNotSupported,
        Busy,
        CalibrationAdjustmentLoadError,
        Cancel,
        ConnectionFailed,
        DiagnosticError,
        DifferenceTooBig,
        Failed,
        FailureDuringAdjustment,
        FileCreation,
        InvalidSerialOption,
        InvalidSicsCommand,
        InvalidWeight,
        LoadOutsideAllowedRange,
        NoSignificantReading,
        OperationDelay,
        OperationFailed,
        Pattern,
        ReferenceWeightTimeOut,
        RepeatabilityExceeded,
        TimeOut,
        UjmBadValue,
        Uncalibratable,
        Unspecified,
        Unstable,
        UserSoftwareError,
        WeightAboveMaxCapacity,
        WeightBelowMinCapacity,
        WeightDeltaTooHigh,
        WeightDeltaTooLow,
        WeightInMotion,
        WeightMismatchAuto,
        WeightNotStable
    }
}
