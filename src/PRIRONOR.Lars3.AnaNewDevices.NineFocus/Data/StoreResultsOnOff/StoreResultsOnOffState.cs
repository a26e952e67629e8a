namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StoreResultsOnOff
{
    /// <summary>
    /// Describes the state of the Store Results On/Off process.
    /// </summary>
    public enum StoreResultsOnOffState
    {
        /// <summary>
        /// The default value is ReadyState (0). The numbers do not follow the order of the flow,
        /// since WorkingState is 3 and ReadyToFinishState is 4.
        /// </summary>
        ReadyState = 0,
        ErrorState = 1,
        FinishedState = 2,
        WorkingState = 3,
        ReadyToFinishState = 4,
    }
}
