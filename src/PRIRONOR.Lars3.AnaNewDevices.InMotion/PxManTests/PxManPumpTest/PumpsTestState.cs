namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManPumpTest
{
    /// <summary>
    /// Steps of the manual PX pump test (fill, rinse and dry pump).
    /// </summary>
    public enum PumpsTestState
    {
        ReadyState,
        DryPumpStopState,
        DryPumpTestStartedState,
        FillPumpStopState,
        FillPumpTestStartedState,
        PumpTestFailedState,
        PumpTestRunningState,
        ResetMechanicsState,
        RinsePumpStopState,
        RinsePumpTestStartedState
    }
}
