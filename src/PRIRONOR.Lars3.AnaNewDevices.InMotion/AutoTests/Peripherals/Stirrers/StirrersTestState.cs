namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Stirrers
{
    /// <summary>
    /// Steps of the automatic stirrer test.
    /// </summary>
    public enum StirrersTestState
    {
        ReadyState,
        ResetMechanicsState,
        Stirrer1TestStartedState,
        Stirrer2TestStartedState,
        Stirrer3TestStartedState,
        Stirrer4TestStartedState,
        Stirrer5TestStartedState,
        Stirrer6TestStartedState,
        StirrerTestFailedState,
        StirrerTestRunningState
    }
}
