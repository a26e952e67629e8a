/*
 * Sets up the functional-test executable. Its constructor attaches the workflow, a standard
 * dashboard, a report file handler for the functional-test report type, and the user right needed
 * to create that report. Each time an activity completes, the configuration of a configurator
 * activity is forwarded to the workflow's UpdateWorkflowConfiguration.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdDashboard;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest
{
  public class FunctionalTestExecutable : WorkflowBaseProReportExecutable
  {
    public FunctionalTestExecutable(ICore core, IArmService armService, IRecordService recordService, IActivityFactory activityFactory, IMediaManager mediaManager)
      : base(NineFocusText.FunctionalTestTitle, core, armService, recordService, activityFactory)
    {
      this.Workflow = new FunctionalTestWorkflow(this.Name, activityFactory, mediaManager);
      this.DashBoard = new StdWorkflowDashboardActivity(this);
      this.CustomerReportFileHandler = new WorkflowProCustomerReportFileHandler(TypeOfReport.FunctionalTest, new FunctionalTestReportCreator(core, armService), core, armService);
      // Registers the user-right path for report creation. It is paired with an error instruction
      // built from the functional-test rights-error text and the click-cancel hint.
      this.SetCreateReportUserRight("DRM/ApplicationSettings/Application/View1/ServiceDocument126", new Instruction(NineFocusText.FunctionalTestReportUserRightsError, NineFocusText.ClickCancel, InstructionCharacter.Error));
    }

    protected override void PreProcessWhenCurrentActivityIsCompleted()
    {
      // Only configurator activities carry a workflow configuration. Completion of any other
      // activity leaves the workflow unchanged.
      IWorkflowConfiguratorActivity configuratorActivity = this.CurrentActivity as IWorkflowConfiguratorActivity;
      if (configuratorActivity == null)
        return;
      this._workflow.UpdateWorkflowConfiguration(configuratorActivity.GetWorkflowConfiguration());
    }
  }
}
