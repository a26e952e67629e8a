namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// How the draft shield opens when a Hoover run loads or unloads weights.
    /// </summary>
    public enum DoorMode
    {
        OpenClose,
        OpenClosePartially,
        OpenPartially
    }
}
