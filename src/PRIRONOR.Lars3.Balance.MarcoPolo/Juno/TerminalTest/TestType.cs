namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.TerminalTest
{
    /// <summary>
    /// The terminal tests of a Juno terminal (one XU command each).
    /// </summary>
    public enum TestType
    {
        BrightnessTest,
        TouchAndDisplayTest,
        SoundTest,
        KeyLedTest,
        StatusLightTest,
        BacklitTest
    }
}
