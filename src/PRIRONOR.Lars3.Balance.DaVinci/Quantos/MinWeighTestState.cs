namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// Steps of the Quantos minimum weigh test (MinWeighTestActivity): data entry, preparation of
    /// the taring head and the test vial, zeroing, the measurements and the end states.
    /// </summary>
    public enum MinWeighTestState
    {
        IdleState,
        SetBalanceModeState,
        WrongBalanceModeState,
        WrongUnitState,
        EnterMinWeighData,
        PutSupportOnPanState,
        InPreparationState,
        TestHeadDataAndMoveState,
        InWrongHeadTypeState,
        NoVialFoundState,
        AdjustMwCarrierState,
        InZeroingState,
        SetZeroErrorState,
        TestRunning,
        CountDownStabTimeState,
        NoStableWeightFoundState,
        MotorMoving,
        RfIdDataReading,
        ReadyToFinish,
        ReadyToFinishWithError,
        ErrorState,
        FatalErrorState,
        Finished
    }
}
