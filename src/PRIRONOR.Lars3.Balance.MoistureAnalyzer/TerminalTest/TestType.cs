namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.TerminalTest
{
    /// <summary>
    /// The terminal tests of a moisture analyzer (one XU command each).
    /// </summary>
    public enum TestType
    {
        TouchAdjustment,
        BuzzerTest,
        ScreenTest,
        BacklightTest,
        MassStorageDevice
    }
}
