/*
 * Lists the stages of a maintenance workflow in order, and no member is given a value, so each
 * member's number is its position from zero; reordering members changes those numbers.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Maintenance.MaintenanceReport.OsmanthusMaintenanceReport
{
    public enum OsmanthusMaintenanceWorkflowState
    {
        /// <summary>
        /// Initialize is zero, so it is the default value of any unassigned field of this enum
        /// type.
        /// </summary>
        Initialize,
        Preparation,
        AsFoundTest,
        ContinueOrSuspendAfterAsFoundTests,
        HistoryExport,
        ContinueOrSuspendAfterHistoryExport,
        VisualChecks,
        Cleaning,
        ContinueOrSuspendAfterCleaning,
        FunctionalTests,
        ContinueOrSuspendAfterFunctionalTests,
        AdjustmentsAndContinueOrSuspend,
        AsLeftTest,
        AsLeftTestStarted,
        ServiceDate,
        CreateReport,
        Finished
    }
}
