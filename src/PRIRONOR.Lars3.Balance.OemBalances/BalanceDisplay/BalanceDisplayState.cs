namespace PRIRONOR.Lars3.Balance.OemBalances.BalanceDisplay
{
    /// <summary>
    /// What the balance display is doing.
    /// </summary>
    public enum BalanceDisplayState
    {
        Offline,
        Idle,
        DisplayingWeight,
        Taring,
        Zeroing
    }
}
