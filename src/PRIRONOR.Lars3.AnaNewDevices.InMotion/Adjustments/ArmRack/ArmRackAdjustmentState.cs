namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.ArmRack
{
    /// <summary>
    /// Steps of the arm and rack (XY) adjustment; the view enables its buttons by the current step.
    /// </summary>
    public enum ArmRackAdjustmentState
    {
        ReadyState,
        CheckLastBeakerPosition,
        CheckLastBeakerPositionFailedState,
        CheckLastBeakerPositionWaitResultState,
        CheckOppositeBeakerPosition,
        CheckOppositeBeakerPositionFailedState,
        CheckOppositeBeakerPositionWaitResultState,
        DoAdjustStepState,
        MountRackState,
        MoveDeviceFailedSate,
        MoveDeviceState,
        MovingArmAFailedState,
        MovingArmARunningState,
        MovingArmBFailedState,
        MovingArmBRunningState,
        MovingRackDoneState,
        MovingRackFailedState,
        MovingRackRunningState,
        MovingTowerAFailedState,
        MovingTowerARunningState,
        MovingTowerBFailedState,
        MovingTowerBRunningState,
        RemoveRackState,
        ResetMechanicsState,
        ResetXyAdjustmentFailedSate,
        ResetXyAdjustmentSate,
        SaveXyAdjustmentFailedState,
        SaveXyAdjustmentState,
        StartXyAdjustmentFailedState,
        StartXyAdjustmentState,
        TestAdjustmentState
    }
}
