namespace PRIRONOR.Lars3.Balance.BaseClasses.InternalWeightTest
{
    /// <summary>
    /// The step the internal weight test is at.
    /// </summary>
    public enum InternalWeightTestState
    {
        AdjustmentDone,
        AdjustmentRunning,
        AwaitingFallbackStart
    }
}
