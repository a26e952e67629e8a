namespace PRIRONOR.Lars3.Balance.Weighing
{
    /// <summary>
    /// The environment a weighing profile is set for.
    /// </summary>
    public enum EnvironmentMode
    {
        Unknown,
        Automatic,
        DrafttShield,
        DrafttShieldExtremeSmallSpill,
        DrafttShieldSmallSpill,
        DrafttShieldSmallSpillWithRefference,
        DrafttShieldWithRefference,
        Excellent,
        Extremely,
        ExtremelyUnstable,
        Fast,
        Good,
        Heavy,
        Instable,
        Medium,
        Normal,
        Position,
        Quiet,
        Stable,
        Standard,
        Ultrastable,
        Unstable,
        Unsteady_and_Vibrated,
        VeryGood,
        VeryStable,
        VeryUnstable,
        Very_Quiet,
        NormalEnvironment,
        Vibrating,
        Windy
    }
}
