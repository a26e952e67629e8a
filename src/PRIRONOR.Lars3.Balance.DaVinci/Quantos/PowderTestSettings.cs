namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// Whether the powder doses are made with the ionizer (XM0059 argument: 0 without, 1 with).
    /// </summary>
    public enum Ionizer
    {
        WithoutIonizer = 0,
        WithIonizer = 1
    }

    /// <summary>
    /// Where the dosing lift goes after a dose (XM0059 argument), numbered as the lift positions
    /// of XM0058 that MotorDevicesCtrl moves to.
    /// </summary>
    public enum DosingLift
    {
        HomePosition = 0,
        LowestPosition = 1,
        SafePosition = 2,
        DosePosition = 3
    }
}
