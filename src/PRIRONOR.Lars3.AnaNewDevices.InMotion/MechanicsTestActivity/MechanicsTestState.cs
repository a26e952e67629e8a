namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.MechanicsTestActivity
{
    /// <summary>
    /// Steps of the manual mechanics test. The activity starts in ReadyState; TestDoneState, which
    /// a tower or arm test ends in, is 0, as the view model names it.
    /// </summary>
    public enum MechanicsTestState
    {
        TestDoneState,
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
        TowerATestFailedState,
        TowerATestState,
        TowerBTestFailedState,
        TowerBTestState
    }
}
