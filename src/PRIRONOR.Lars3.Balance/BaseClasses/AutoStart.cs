namespace PRIRONOR.Lars3.Balance.BaseClasses
{
    /// <summary>
    /// Whether the stabilization timer of a mass comparator test starts by itself once a weight is
    /// detected on the pan.
    /// </summary>
    public enum AutoStart
    {
        Inactive,
        Active,
        OnWeightInputDetection = Active
    }
}
