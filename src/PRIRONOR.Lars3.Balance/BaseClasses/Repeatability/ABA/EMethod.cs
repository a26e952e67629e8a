namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA
{
    /// <summary>
    /// The weighing method of an ABA repeatability test.
    /// </summary>
    public enum EMethod
    {
        Aba
    }
}
