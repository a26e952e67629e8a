namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.RotationPosition
{
    /// <summary>
    /// Steps of the rotation position adjustment.
    /// </summary>
    public enum RotationPositionAdjustmentState
    {
        ReadyState,
        ReadyToFinishState,
        ResetMechanicsState,
        ResetRotationAdjustmentFailedSate,
        ResetRotationAdjustmentSate,
        RotationPositionAdjustmentFailedState,
        RotationPositionAdjustmentRunningState,
        RotationPositionAdjustmentSaveFailedState,
        RotationPositionAdjustmentSaveState,
        RotationPositionAdjustmentStartedState,
        RotationPositionAdjustmentTestRepeatState,
        RotationPositionAdjustmentTestRunningState,
        RotationPositionAdjustmentTestState,
        TowerMovingState
    }
}
