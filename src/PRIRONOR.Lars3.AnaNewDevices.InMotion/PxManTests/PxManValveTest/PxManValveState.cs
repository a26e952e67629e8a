namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManValveTest
{
    /// <summary>
    /// Steps of the manual PX valve test.
    /// </summary>
    public enum PxManValveState
    {
        ReadyState,
        ResetMechanicsState,
        ValveTestFailedState,
        ValveTestRunningState
    }
}
