namespace PRIRONOR.Lars3.Balance.Weighing
{
    /// <summary>
    /// How fast a stable value is released.
    /// </summary>
    public enum ValueRelease
    {
        Fast,
        Normal,
        Off,
        Reliably,
        ReliablyAndFast,
        StableWeight,
        Standard,
        Unstable,
        VeryFast,
        VeryReliably,
        Medium,
        Quick,
        Strict,
        VeryStrict
    }
}
