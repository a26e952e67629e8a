/*
 * Sets up the maintenance executable. Its constructor attaches the maintenance workflow, a
 * standard dashboard, a maintenance report file handler and the user right for report creation.
 * When an activity completes, a configurator activity's configuration is passed on to
 * MaintenanceWorkflow.UpdateWorkflowConfiguration, which is how that workflow appends its chapters
 * and collects tool settings.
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

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.Maintenance
{
  public class MaintenanceExecutable : WorkflowBaseProReportExecutable
  {
    public MaintenanceExecutable(ICore core, IArmService armService, IRecordService recordService, IActivityFactory activityFactory, IMediaManager mediaManager)
      : base(NineFocusText.MaintenanceTitle, core, armService, recordService, activityFactory)
    {
      this.Workflow = new MaintenanceWorkflow(this.Name, activityFactory, mediaManager);
      this.DashBoard = new StdWorkflowDashboardActivity(this);
      this.CustomerReportFileHandler = new WorkflowProCustomerReportFileHandler(TypeOfReport.Maintenance, new MaintenanceReportCreator(core, armService), core, armService);
      // This right uses the certificate rights-error text rather than a maintenance-specific one,
      // paired with the click-cancel hint.
      this.SetCreateReportUserRight("DRM/ApplicationSettings/Application/View1/ServiceDocument103", new Instruction(NineFocusText.CertificateUserRightsError, NineFocusText.ClickCancel, InstructionCharacter.Error));
    }

    protected override void PreProcessWhenCurrentActivityIsCompleted()
    {
      // Activities that do not configure the workflow are skipped, so nothing is forwarded for
      // them.
      IWorkflowConfiguratorActivity configuratorActivity = this.CurrentActivity as IWorkflowConfiguratorActivity;
      if (configuratorActivity == null)
        return;
      this._workflow.UpdateWorkflowConfiguration(configuratorActivity.GetWorkflowConfiguration());
    }
  }
}
