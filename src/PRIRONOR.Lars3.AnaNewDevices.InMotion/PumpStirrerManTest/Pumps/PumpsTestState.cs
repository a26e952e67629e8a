namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Pumps
{
    /// <summary>
    /// Steps of the manual pump test (clockwise, counterclockwise, stop).
    /// </summary>
    public enum PumpsTestState
    {
        ReadyState,
        Pump1CcwTestStartedState,
        Pump1CwTestStartedState,
        Pump2CcwTestStartedState,
        Pump2CwTestStartedState,
        Pump3CcwTestStartedState,
        Pump3CwTestStartedState,
        Pump4CcwTestStartedState,
        Pump4CwTestStartedState,
        Pump5CcwTestStartedState,
        Pump5CwTestStartedState,
        Pump6CcwTestStartedState,
        Pump6CwTestStartedState,
        PumpTestFailedState,
        PumpTestRunningState,
        ResetMechanicsState,
        StopPump1StartedState,
        StopPump2StartedState,
        StopPump3StartedState,
        StopPump4StartedState,
        StopPump5StartedState,
        StopPump6StartedState
    }
}
