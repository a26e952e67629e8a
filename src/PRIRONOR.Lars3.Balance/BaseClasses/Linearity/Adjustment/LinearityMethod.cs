namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment
{
    /// <summary>
    /// How a linearity adjustment is done.
    /// </summary>
    public enum LinearityMethod
    {
        ThreePointExternal,
        AdjustCommand,
        FivePointExternal,
        Full,
        Semi,
        TaskSingleTestIterative,
        ThreePointInternal
    }
}
