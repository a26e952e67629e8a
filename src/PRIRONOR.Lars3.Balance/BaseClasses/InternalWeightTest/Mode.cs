namespace PRIRONOR.Lars3.Balance.BaseClasses.InternalWeightTest
{
    /// <summary>
    /// How the internal weight test runs.
    /// </summary>
    public enum Mode
    {
        InternalAdjustmentFallback,
        InternalStandardAdjustment,
        StandardWeightTest
    }
}
