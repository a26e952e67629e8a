/*
 * Phases of the data export activity: initializing, ready, getting data and ready to finish.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.DataExport
{
    public enum DataExportActivityState
    {
        Initializing,
        Ready,
        GettingData,
        ReadyToFinish
    }
}
