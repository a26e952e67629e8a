/*
 * Lists the phases of a multi-item data edit, including an error phase.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData
{
    public enum ModifyMultipleDataState
    {
        Initializing,
        Ready,
        Downloading,
        Error,
        ReadyToFinish
    }
}
