namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.FirmwareUpdate
{
    /// <summary>
    /// Steps of copying a firmware package of the archive to the storage place (e.g. a USB stick)
    /// from which the terminal updates itself.
    /// </summary>
    public enum FirmwareUpdateState
    {
        WaitFirmwareSelectionState,
        FirmWareSelectedState,
        DownloadFirmwareState,
        FirmwareDownloadDoneState,
        DownloadErrorState,
        NoFirmwareFoundState,
        FileAlreadyExistState
    }
}
