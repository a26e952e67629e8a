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
        Middle,
        /// <summary>The left door is Door1 of the SICS draft shield (WS 2), the right one Door2 (WS 1), the top one Door3 (WS 3).</summary>
        Left = Door1,
        Right = Door2,
        Top = Door3,
        /// <summary>The one door of a moisture analyzer, opened to the side: its default door.</summary>
        Side = Default
    }
}
