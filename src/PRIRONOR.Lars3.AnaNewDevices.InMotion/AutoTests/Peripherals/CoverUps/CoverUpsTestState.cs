namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.CoverUps
{
    /// <summary>
    /// Steps of the cover-up (peripheral output) test. Cover-up 1 waits in CoverUp1TestStartedState
    /// (ConnectServicePlugBoardState is its other name).
    /// </summary>
    public enum CoverUpsTestState
    {
        ReadyState,
        CoverUp1TestStartedState,
        ConnectServicePlugBoardState = CoverUp1TestStartedState,
        CoverUp2TestStartedState,
        CoverUp3TestStartedState,
        CoverUp4TestStartedState,
        CoverUpTestFailedState,
        CoverUpTestRunningState,
        ResetMechanicsState
    }
}
