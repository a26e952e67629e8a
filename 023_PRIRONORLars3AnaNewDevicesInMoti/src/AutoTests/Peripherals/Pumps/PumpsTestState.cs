namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Pumps
{
    /// <summary>
    /// Steps of the automatic pump test.
    /// </summary>
    public enum PumpsTestState
    {
        ReadyState,
        Pump1TestStartedState,
        Pump2TestStartedState,
        Pump3TestStartedState,
        Pump4TestStartedState,
        Pump5TestStartedState,
        Pump6TestStartedState,
        PumpTestFailedState,
        PumpTestRunningState,
        ResetMechanicsState
    }
}
