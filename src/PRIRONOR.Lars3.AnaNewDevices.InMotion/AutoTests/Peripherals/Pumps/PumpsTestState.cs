namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Pumps
{
    /// <summary>
    /// Steps of the automatic pump test. The activity starts in ReadyState; Pump1TestStartedState
    /// is 0, as the view model names it beside the pump 2-6 started states.
    /// </summary>
    public enum PumpsTestState
    {
        Pump1TestStartedState,
        ReadyState,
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
