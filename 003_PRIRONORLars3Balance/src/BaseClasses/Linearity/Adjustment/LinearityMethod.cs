namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment
{
    /// <summary>
    /// How a linearity adjustment is done.
    /// </summary>
    public enum LinearityMethod
    {
        AdjustCommand,
        FivePointExternal,
        Full,
        Semi,
        TaskSingleTestIterative,
        ThreePointExternal,
        ThreePointInternal
    }
}
