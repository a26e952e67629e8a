namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// What a Hoover run records and which loads it puts on the pan meanwhile.
    /// </summary>
    public enum HooverMode
    {
        Standard,
        UnlimitedTime,
        Monitor,
        MenuUpDown,
        MenuUpDownLeftRight,
        UserDefined,
        ZeroLoadFullLoadCycles,
        WeightDriftOnPan,
        WeightDriftAndLoadConditionsOnPan,
        TemperatureDriftAndLoadConditionsOnPan,
        TemperatureDriftHooverRunning,
        DialWeights,
        DialWeightsWithHoover
    }
}
