namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Mechanics
{
    /// <summary>
    /// Steps of the automatic mechanics test (towers, arms, rack drive).
    /// </summary>
    public enum AutoMechanicsTestState
    {
        ReadyState,
        ArmATestFailedState,
        ArmATestRunningState,
        ArmBTestFailedState,
        ArmBTestRunningState,
        RackTestDoneState,
        RackTestFailedState,
        RackTestRunningState,
        RemoveRackState,
        ResetMechanicsState,
        TowerATestFailedState,
        TowerATestRunningState,
        TowerBTestFailedState,
        TowerBTestRunningState
    }
}
