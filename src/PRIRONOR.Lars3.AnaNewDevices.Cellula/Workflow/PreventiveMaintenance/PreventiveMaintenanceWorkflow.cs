using Lars3 = PRIRONOR.Lars3;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.PreventiveMaintenance
{
    /// <summary>
    /// Preventive maintenance workflow: preparation, visual checks, cleaning, functional tests,
    /// maintenance report and closing steps, the chapters its report creator reads. The closing
    /// chapter recognizes this workflow and asks for a performance verification afterwards.
    /// </summary>
    public class PreventiveMaintenanceWorkflow : Lars3.WorkflowBase.WorkflowPro.WorkflowBasePro
    {
        public PreventiveMaintenanceWorkflow(string workflowName, Lars3.IActivityFactory activityFactory,
            Lars3.IMediaManager mediaManager) :
            base(workflowName, activityFactory, mediaManager)
        {
            AddChapter(new Lars3.WorkflowBase.WorkflowPro.StdChapter.StdPreparationChapter(Properties.CellulaText.Preparation,
                activityFactory, this, Properties.CellulaText.Preparation));
            AddChapter(new Lars3.WorkflowBase.WorkflowPro.StdChapter.SingleActivityChapter(Properties.CellulaText.Visualchecks,
                activityFactory, this, typeof(Checklist.VisualChecks.VisualChecksActivity), Properties.CellulaText.Visualchecks, true));
            AddChapter(new Lars3.WorkflowBase.WorkflowPro.StdChapter.SingleActivityChapter(Properties.CellulaText.CleaningActivityName,
                activityFactory, this, typeof(Checklist.Cleaning.CleaningActivity), Properties.CellulaText.CleaningActivityName, true));
            AddChapter(new Chapter.FunctionalTestsChapter(Properties.CellulaText.FunctionalTestsTitle, activityFactory, this));
            AddChapter(new Lars3.WorkflowBase.WorkflowPro.StdChapter.StdCreateReportChapter(Properties.CellulaText.ReportCreation,
                activityFactory, this, Properties.CellulaText.ReportCreation));
            AddChapter(new Chapter.CellulaClosingStepChapter(Lars3.WorkflowBase.Properties.WorkflowBaseText.ClosingSteps,
                activityFactory, this, Lars3.WorkflowBase.Properties.WorkflowBaseText.ClosingSteps));
        }
    }
}
