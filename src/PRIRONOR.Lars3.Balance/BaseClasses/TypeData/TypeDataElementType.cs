namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    /// <summary>
    /// The element types of a type data set, in the order of the parts of a type data number.
    /// Weighing names the KD element, which holds the weighing parameters.
    /// </summary>
    public enum TypeDataElementType
    {
        HW,
        ZL,
        QL,
        ST,
        KD,
        Weighing = KD
    }
}
