namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.Tower
{
    /// <summary>
    /// Steps of the tower (Z) adjustment.
    /// </summary>
    public enum TowerAdjustmentState
    {
        ReadyState,
        FatalZAdjustmentError,
        MountRackState,
        ReadyToFinishState,
        ResetMechanicsState,
        ResetZAdjustmentFailedState,
        ResetZAdjustmentState,
        RunZAdjustmentState,
        SaveZAdjustmentState,
        StartZAdjustmentDoneState,
        StartZAdjustmentFailedState,
        StartZAdjustmentState
    }
}
