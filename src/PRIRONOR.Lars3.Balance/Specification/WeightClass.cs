namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// The accuracy class of a test weight (OIML R 111); Undefined when the specification names
    /// none.
    /// </summary>
    public enum WeightClass
    {
        Undefined,
        E1,
        E2,
        F1,
        F2,
        M1,
        M2,
        M3
    }
}
