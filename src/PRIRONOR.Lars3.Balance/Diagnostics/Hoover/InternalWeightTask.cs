namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// The weight movement a checkpoint of a Hoover run asks for.
    /// </summary>
    public enum InternalWeightTask
    {
        None,
        InternalWeightUp,
        InternalWeightDown
    }
}
