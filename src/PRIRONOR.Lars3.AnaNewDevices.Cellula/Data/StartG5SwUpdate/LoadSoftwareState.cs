/*
 * Lists named states for loading a software file; the enum itself defines no order or transitions.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Data.StartG5SwUpdate
{
    public enum LoadSoftwareState
    {
        /// <summary>
        /// This is the first member, so it is the default value; None is not.
        /// </summary>
        AwaitingFileName,
        FileIsOpen,
        AwaitingWrongFileTypeConfirmation,
        AwaitingLoadFileConfirmation,
        AwaitingFinishLoadFile,
        ReadyToFinish,
        FileLoadedToDevice,        
        LoadedWithWarnings,
        None,
        Finished,
    }
}
