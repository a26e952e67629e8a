namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// A draft shield door, or all of them.
    /// </summary>
    public enum DraftShieldDoor
    {
        All,
        Default,
        Door1,
        Door2,
        Door3,
        Left,
        Middle,
        Right,
        Side,
        Top
    }
}
