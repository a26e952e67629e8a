namespace PRIRONOR.Lars3.Balance.Adjustment.FactoryZero
{
    /// <summary>
    /// The step the factory zero adjustment is at.
    /// </summary>
    public enum FactoryZeroAdjustmentState
    {
        Activated,
        AdjustmentProceeding,
        Finished,
        ReadyToFinish
    }
}
