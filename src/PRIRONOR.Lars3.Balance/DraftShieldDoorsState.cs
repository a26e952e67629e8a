namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The state of a draft shield door as the balance reports it.
    /// </summary>
    public enum DraftShieldDoorsState
    {
        Closed,
        Open,
        Opening,
        OpeningDeactivated
    }
}
