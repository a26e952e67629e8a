namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Whether the service menu of the balance is locked.
    /// </summary>
    public enum ServiceMenuLock
    {
        Unlocked,
        Locked
    }
}
