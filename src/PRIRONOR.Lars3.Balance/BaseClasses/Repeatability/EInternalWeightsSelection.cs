namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability
{
    /// <summary>
    /// Which built-in weights a repeatability test loads on a balance with two of them.
    /// </summary>
    public enum EInternalWeightsSelection
    {
        Weight1,
        Weight2,
        WeightBoth
    }
}
