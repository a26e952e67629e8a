namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment
{
    /// <summary>
    /// The step a linearity adjustment is at.
    /// </summary>
    public enum LinearityState
    {
        None,
        AwaitingStart,
        AwaitingApprovedModeSwitch,
        BalanceSwitchedOn,
        BalanceSwitchingOn,
        ChangingMode,
        Continue,
        Execute,
        Finished,
        MeasurementEight,
        MeasurementFive,
        MeasurementFour,
        MeasurementOne,
        MeasurementSeven,
        MeasurementSix,
        MeasurementThree,
        MeasurementTwo,
        PerformingAdjustmentInternally,
        PushPan,
        PushPans,
        PutWeightFive,
        PutWeightFour,
        PutWeightOne,
        PutWeightSeven,
        PutWeightSix,
        PutWeightThree,
        PutWeightTwo,
        ReadCurrentValue,
        ReadReferenceWeight,
        ReadyToFinish,
        RemovePans,
        RemoveWeightTwo,
        Save,
        Select_Zero,
        SetToZero,
        SettingsConfirmed,
        StartingAdjustment,
        Switchin_to_External,
        SwitchingMode,
        WaitingForStart,
        Zeroing
    }
}
