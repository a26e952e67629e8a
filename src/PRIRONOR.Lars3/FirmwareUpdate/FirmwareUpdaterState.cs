namespace PRIRONOR.Lars3.FirmwareUpdate
{
    /// <summary>
    /// The step a firmware update is at.
    /// </summary>
    public enum FirmwareUpdaterState
    {
        NotStarted,
        IdentificationRequested,
        IdentificationFinished,
        BootMonitorModeRequested,
        ConnectingInBootMonitorMode,
        ConnectedInBootMonitorMode,
        InBootMonitorMode,
        Updating,
        UpdateFinished,
        UpdateFailed
    }
}
