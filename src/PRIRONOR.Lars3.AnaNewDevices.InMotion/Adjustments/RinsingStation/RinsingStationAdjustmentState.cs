namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.RinsingStation
{
    /// <summary>
    /// Steps of the PX rinsing station adjustment.
    /// </summary>
    public enum RinsingStationAdjustmentState
    {
        NotActive,
        ReadyState,
        DoAdjustStepState,
        MoveDeviceFailedSate,
        MoveDeviceState,
        ReadyToFinishState,
        ResetMechanicsState,
        ResetRinsingStationAdjustmentFailedSate,
        ResetRinsingStationAdjustmentSate,
        SaveRinsingStationAdjustmentFailedState,
        SaveRinsingStationAdjustmentState,
        StartRinsingStationAdjustmentFailedState,
        StartRinsingStationAdjustmentState
    }
}
