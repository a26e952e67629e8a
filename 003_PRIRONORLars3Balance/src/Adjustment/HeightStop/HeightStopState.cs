namespace PRIRONOR.Lars3.Balance.Adjustment.HeightStop
{
    /// <summary>
    /// The step the height stop adjustment is at.
    /// </summary>
    public enum HeightStopState
    {
        AwaitingModeSwitch,
        Finished,
        ReadyToFinish,
        ReadyToTest,
        StartingTest,
        SwitchingMode,
        Testing
    }
}
