namespace PRIRONOR.Lars3.Balance.BaseClasses.LevelSensor
{
    /// <summary>
    /// The step the level sensor adjustment is at; the order is the order of the steps.
    /// </summary>
    public enum LevelSensorAdjustmentState
    {
        AwaitingBalanceInServiceMode,
        AwaitingInclineInstrument,
        AwaitingLevelInstrument,
        AwaitingModeSwitch,
        AwaitingStart,
        Finished,
        Initializing,
        InstrumentBusy,
        InstrumentInclinationAdjusted,
        InstrumentInclined,
        InstrumentLeveled,
        PreAdjusting,
        ReadingInclinedInstrument,
        ReadingLeveledInstrument,
        SwitchingBalanceToServiceMode,
        SwitchingMode
    }
}
