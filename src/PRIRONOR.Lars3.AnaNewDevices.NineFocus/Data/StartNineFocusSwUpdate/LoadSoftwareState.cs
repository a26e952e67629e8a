namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StartNineFocusSwUpdate
{
    /// <summary>
    /// Describes the state of the Load Software process.
    /// </summary>
    public enum LoadSoftwareState
    {
        /// <summary>
        /// Values are explicit. None is 8 rather than 0, so a default LoadSoftwareState is
        /// AwaitingFileName, not None.
        /// </summary>
        AwaitingFileName = 0,
        FileIsOpen = 1,
        AwaitingWrongFileTypeConfirmation = 2,
        AwaitingLoadFileConfirmation = 3,
        AwaitingFinishLoadFile = 4,
        ReadyToFinish = 5,
        FileLoadedToDevice = 6,
        LoadedWithWarnings = 7,
        None = 8,
        Finished = 9,
    }
}
