namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The error an adjustment or test shows to the user; NoError when there is none (None and Ok
    /// are its other names).
    /// </summary>
    public enum ErrorState
    {
        NoError,
        None = NoError,
        Ok = NoError,
        Rejected,
        ConnectionProblem,
        BalanceError,
        ConnectorException,
        DryerUnitNotAmbientTemperature,
        Error,
        FailedToSwitchBalanceMode,
        GotoPhysicalCalibrationModeError,
        HeaterUnitNotClosed,
        InstrumentBusy,
        MismatchSerialNumber,
        NoConnection,
        NoErrorWithInstruction,
        NoErrorWithNotice,
        NoReferenceResistor,
        NoSerialPorts,
        NoTemperatureKit,
        NoValidWeight,
        ReferenceResistorCalibrationFailed,
        ReferenceResistorMounted,
        TemperatureKitNotAmbientTemperature,
        TemperatureResistorAdjustmentFailed,
        UnhandledException,
        UnitNotSetToKilogram,
        WrongBalanceUnit,
        WrongDsmUnit,
        BalanceCouldNotBePutInMode,
        ErrorInvalidUnitSetting,
        InitializationFailure,
        InstrumentModeSwitchingError,
        InterfaceDisconnected,
        InternalWeightOverload,
        NoUnitEccentricity,
        Normal,
        Overload,
        SystemError,
        Undefined,
        Warning,
        ZeroFailed
    }
}
