namespace PRIRONOR.Lars3.Balance.Adjustment.HeightStop
{
    /// <summary>
    /// The step the height stop adjustment is at.
    /// </summary>
    public enum HeightStopState
    {
        // First: the state the activity starts in (TestPositions starts from it).
        ReadyToTest,
        AwaitingModeSwitch,
        Finished,
        ReadyToFinish,
        StartingTest,
        SwitchingMode,
        Testing
    }
}
