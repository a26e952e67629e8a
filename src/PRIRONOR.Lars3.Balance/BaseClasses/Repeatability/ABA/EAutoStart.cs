namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA
{
    /// <summary>
    /// When an ABA repeatability test starts its next weighing by itself.
    /// </summary>
    public enum EAutoStart
    {
        Active,
        Inactive
    }
}
