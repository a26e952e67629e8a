namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// Steps of the Quantos powder dosing test (PowderTestActivity).
    /// </summary>
    public enum PowderTestState
    {
        IdleState,
        WrongUnitState,
        InPreparationState,
        TestHeadDataAndMoveState,
        InWrongHeadTypeState,
        InNoDosagesAvailableState,
        InDosagesLess10State,
        NoVialFoundState,
        DoorProblemsState,
        EnterPowderTestData,
        InZeroingState,
        SetZeroErrorState,
        DosingState,
        MotorMoving,
        RfIdDataReading,
        ReadyToFinish,
        ErrorState,
        Finished
    }
}
