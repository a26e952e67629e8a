/*
 * Phases of managing calibration tools: initializing, selecting a function, loading and editing an
 * item, error and finished.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    public enum ManageCalibrationToolsActivityState
    {
        Initializing,
        SelectingFunction,
        LoadingSelectedItem,
        Editing,
        Loading,
        Error,
        Finished
    }
}
