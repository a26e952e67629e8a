namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.CoverUps
{
    /// <summary>
    /// Steps of the cover-up (peripheral output) test.
    /// </summary>
    public enum CoverUpsTestState
    {
        ReadyState,
        ConnectServicePlugBoardState,
        CoverUp1TestStartedState,
        CoverUp2TestStartedState,
        CoverUp3TestStartedState,
        CoverUp4TestStartedState,
        CoverUpTestFailedState,
        CoverUpTestRunningState,
        ResetMechanicsState
    }
}
