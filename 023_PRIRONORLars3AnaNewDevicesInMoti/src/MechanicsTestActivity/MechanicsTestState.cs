namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.MechanicsTestActivity
{
    /// <summary>
    /// Steps of the manual mechanics test.
    /// </summary>
    public enum MechanicsTestState
    {
        ReadyState,
        ArmATestFailedState,
        ArmATestState,
        ArmBTestFailedState,
        ArmBTestState,
        RackCcwFailedTestState,
        RackCwFailedTestState,
        RackIsTurningCcwState,
        RackIsTurningCwState,
        RackTestDoneState,
        RemoveRackState,
        ResetMechanicsState,
        TestDoneState,
        TowerATestFailedState,
        TowerATestState,
        TowerBTestFailedState,
        TowerBTestState
    }
}
