namespace PRIRONOR.Lars3.Balance.BaseClasses
{
    /// <summary>
    /// The weighing pan a mass comparator test is done with.
    /// </summary>
    public enum PanType
    {
        Standard,
        Grid,
        Round
    }
}
