/*
 * States of loading a software file: selecting it, the confirmations, loading it to the device,
 * and finishing with or without warnings.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.SwUpdate
{
    public enum LoadSoftwareState
    {
        AwaitingFileName,
        FileIsOpen,
        AwaitingWrongFileTypeConfirmation,
        AwaitingLoadFileConfirmation,
        AwaitingFinishLoadFile,
        ReadyToFinish,
        FileLoadedToDevice,
        LoadedWithWarnings,
        None,
        Finished
    }
}
