namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Stirrers
{
    /// <summary>
    /// Steps of the manual stirrer test.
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
        StirrerTestRunningState,
        StopStirrer1StartedState,
        StopStirrer2StartedState,
        StopStirrer3StartedState,
        StopStirrer4StartedState,
        StopStirrer5StartedState,
        StopStirrer6StartedState
    }
}
