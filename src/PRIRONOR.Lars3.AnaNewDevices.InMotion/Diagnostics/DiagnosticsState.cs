namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Diagnostics
{
    /// <summary>
    /// State of the diagnostics read-out.
    /// </summary>
    public enum DiagnosticsState
    {
        ReadyState,
        FailedState
    }
}
