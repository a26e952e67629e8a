namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    /// <summary>
    /// The kind of a type data set.
    /// </summary>
    public enum TypeDataSetKey
    {
        KD,
        KD1,
        TT
    }
}
