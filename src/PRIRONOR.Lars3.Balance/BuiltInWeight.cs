namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Which built-in weights are put on the load cell.
    /// </summary>
    public enum BuiltInWeight
    {
        None,
        First,
        Second,
        All
    }
}
