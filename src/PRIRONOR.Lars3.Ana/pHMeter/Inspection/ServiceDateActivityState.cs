namespace PRIRONOR.Lars3.Ana.pHMeter.Inspection
{
    /// <summary>
    /// The step <see cref="ServiceDateActivity"/> is at.
    /// </summary>
    public enum ServiceDateActivityState
    {
        /// <summary>Activated, the dates are not read yet.</summary>
        IdleState,
        /// <summary>The dates can be edited and saved.</summary>
        ReadyState,
        /// <summary>The dates are being written to the pH meter.</summary>
        LoadDateState,
        /// <summary>The pH meter is being switched back to user mode.</summary>
        SetToUserModeState,
        /// <summary>The activation failed, e.g. without a connection.</summary>
        Error
    }
}
