namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.ReferenceResistorAdjustment
{
    /// <summary>
    /// Steps of the reference resistor adjustment, in the order they run.
    /// </summary>
    public enum ResistorAdjustmentState
    {
        Start,
        AwaitingModeSwitch,
        SwitchingMode,
        AwaitingReferenceResistorCalibration,
        ReferenceResistorCalibrationStarted,
        ReferenceResistorCalibrationDone,
        AwaitingTemperatureResistorAdjustment,
        TemperatureResistorAdjustmentStarted,
        TemperatureResistorAdjustmentDone,
        AwaitingAmbientTemperatureAdjustment,
        AmbientTemperatureAdjustmentStarted,
        AmbientTemperatureAdjustmentDone,
        Finished
    }
}
