namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The commands sent to the inclinometer of the balance (XP2301), as their number.
    /// </summary>
    public enum InclinometerCommand
    {
        Restart = 0,
        NewAdjustment1 = 1,
        NewAdjustment2 = 2,
        Advance = 3,
        LightOn = 4,
        LightOff = 5
    }
}
