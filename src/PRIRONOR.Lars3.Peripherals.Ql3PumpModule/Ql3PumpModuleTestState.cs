namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule
{
    /// <summary>
    /// This type is used for updating current state of LeakageTest, e.g. ready or
    /// leakage error.
    /// </summary>
    public enum Ql3PumpModuleTestState
    {
        /// <summary>
        /// Values are fixed explicitly. LeakageErrorState and OverPressureState share names with
        /// Ql3PumpCtrlState but hold 13 and 14 here, not 5 and 6.
        /// </summary>
        ReadyState = 0,
        
        IdleState = 1,
        
        InPreparationState = 2,
        
        ErrorState = 3,
        
        ReadyToFinishState = 4,
        
        FinishState = 5,
        
        RunningState = 6,
        
        CancelledState = 7,
        
        TestInRunningState = 8,
        
        WaitTestTimeState = 9,
        
        TimeIsUpState = 10,
        
        TestFailedState = 11,
        
        TestPassedState = 12,
        
        LeakageErrorState = 13,
        
        OverPressureState = 14
    }
}
