namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxPressureLeakageTests
{
    /// <summary>
    /// Steps of the PX pressure and leakage tests (standard and extended).
    /// </summary>
    public enum PressureLeakageTestsState
    {
        ReadyState,
        ExtendedTestDoneState,
        ExtendedTestFailedState,
        ExtendedTestRunningState,
        ExtendedTestStartedState,
        ExtendedTestStoppedState,
        ResetMechanicsState,
        StandardTestDoneState,
        StandardTestFailedState,
        StandardTestRunningState,
        StandardTestStartedState,
        StandardTestStoppedState
    }
}
