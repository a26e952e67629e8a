namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// How the draft shield doors of a balance are arranged and driven.
    /// </summary>
    public enum DraftShieldDoorArrangement
    {
        None,
        DualDoorsLeftRight,
        LeftRight,
        LeftRightTop,
        LeftRightTopSingleDrive,
        OneDoorOpenedManually,
        Single,
        SingleDoor,
        TwoSideDoors
    }
}
