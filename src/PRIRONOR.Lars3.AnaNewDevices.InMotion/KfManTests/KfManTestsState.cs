namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.KfManTests
{
    /// <summary>
    /// Steps of the manual KF tests (oven, gas flow, air pump, oven fan, heating tube, stop valve).
    /// </summary>
    public enum KfManTestsState
    {
        ReadyState,
        AirPumpDoneState,
        AirPumpFailedState,
        AirPumpRunningState,
        AirPumpStartedState,
        AirPumpStoppedState,
        GasFlowTestDoneState,
        GasFlowTestFailedState,
        GasFlowTestRunningState,
        GasFlowTestStoppedState,
        HeatingTubeDoneState,
        HeatingTubeFailedState,
        HeatingTubeRunningState,
        HeatingTubeStartedState,
        HeatingTubeStoppedState,
        OvenFanDoneState,
        OvenFanFailedState,
        OvenFanRunningState,
        OvenFanStartedState,
        OvenFanStoppedState,
        OvenTempTestDoneState,
        OvenTempTestFailedState,
        OvenTempTestRunningState,
        OvenTempTestStartedState,
        OvenTempTestStoppedState,
        ResetMechanicsState,
        StopValveDoneState,
        StopValveFailedState,
        StopValveRunningState,
        StopValveStartedState,
        StopValveStoppedState
    }
}
