using System;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Workflow.Maintenance;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.CustomerReportXmlGenerators
{
    /// <summary>
    /// The preventive maintenance report of an InMotion: the sections of the functional test report
    /// under the maintenance title, written as a maintenance report.
    /// </summary>
    public class InMotionMaintenanceReport : InMotionFunctionalTestsReport
    {
        public InMotionMaintenanceReport(ICustomerReport customerReport)
            : base(customerReport)
        {
        }

        protected override string FrontPageTitle => InMotionText.MaintenanceReportTitle;

        protected override string ProcedureText => InMotionText.MaintenanceProcedureText;

        protected override string ReportType => "InMotionMaintenanceReport";

        /// <summary>
        /// The step results of each phase, the last section of a step counting: the inspection before
        /// the first workflow control, the tests and adjustments up to the second (a test after an
        /// adjustment is a test after adjustment), the closing steps after it.
        /// </summary>
        public MaintenanceResult GetMaintenanceResults()
        {
            var results = new MaintenanceResult();
            var phase = 0;
            var adjusted = false;
            for (var index = 0; ContentItem != null && index < ContentItem.getNoOfChildren(); index++)
            {
                var section = ContentItem.getChild(index);
                InMotionActivity activity;
                ExecutorResult result;
                if (section.getItemId() == TypeOfControl.WorkflowControl.ToString())
                {
                    phase++;
                    continue;
                }
                if (!Enum.TryParse(section.getItemId(), out activity) || !Enum.TryParse(section.getValue(), out result))
                {
                    continue;
                }
                var isAdjustment = activity == InMotionActivity.ArmRackAdjustment || activity == InMotionActivity.TowerAdjustment
                    || activity == InMotionActivity.RotationPositionAdjustment;
                adjusted |= isAdjustment;
                var phaseResults = phase == 0 ? results.InspectionCleaningAndPartsResults
                    : phase > 1 ? results.ClosingStepsResults
                    : isAdjustment ? results.AdjustmentsResults
                    : adjusted ? results.TestsAfterAdjustmentResults : results.FunctionalTestsResults;
                phaseResults[activity] = result;
            }
            return results;
        }
    }
}
