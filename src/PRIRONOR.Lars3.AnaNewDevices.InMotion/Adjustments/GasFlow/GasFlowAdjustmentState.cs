namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.GasFlow
{
    /// <summary>
    /// Steps of the gas flow adjustment.
    /// </summary>
    public enum GasFlowAdjustmentState
    {
        GasFlowAdjustmentInitState,
        ReadyState,
        FinishedState,
        GasFlowAdjustmentFailedState,
        GasFlowAdjustmentSaveFailedState,
        GasFlowAdjustmentSaveState,
        GasFlowAdjustmentSavedState,
        GasFlowAdjustmentSetFlowFailedState,
        GasFlowAdjustmentSetFlowOneState,
        GasFlowAdjustmentSetFlowTwoState,
        GasFlowAdjustmentStabilisationState,
        GasFlowAdjustmentStabilisationTwoState,
        GasFlowAdjustmentStartedState,
        ReadyToFinishState,
        ResetMechanicsState
    }
}
