namespace PRIRONOR.Lars3.Balance.Weighing
{
    /// <summary>
    /// The weighing mode of a weighing profile.
    /// </summary>
    public enum WeighingMode
    {
        Unknown,
        AdditionalResolution,
        AnimalWeighing,
        AutoWeighing,
        CheckWeighing,
        Conformity,
        CountingControlled,
        Dosing,
        DynamicWeighing,
        FineAdditionalResolution,
        FixedFilter,
        HighResolution,
        Level2,
        LimitedNoise,
        LowLevelCounting,
        Mode3,
        Mode4,
        Mode5,
        NormalWeighing,
        NotSupported,
        Standard,
        Static
    }
}
