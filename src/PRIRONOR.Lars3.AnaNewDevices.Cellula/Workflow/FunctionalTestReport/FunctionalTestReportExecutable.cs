/*
 * Builds the functional test report executable: the base receives the FunctionTest text as its
 * name plus the core, arm, record and activity services. The constructor body then attaches the
 * workflow, a standard dashboard, a customer report file handler and the user right needed to
 * create a report.
 */
using Lars3 = PRIRONOR.Lars3;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.FunctionalTestReport
{
    public class FunctionalTestReportExecutable : Lars3.WorkflowBase.WorkflowPro.Report.WorkflowBaseProReportExecutable
    {
        public FunctionalTestReportExecutable(Lars3.ICore core, Lars3.DSM.Arm.V1.IArmService armService, Lars3.Record.IRecordService recordService, Lars3.IActivityFactory activityFactory, Lars3.IMediaManager mediaManager) : 
            base(Lars3.AnaNewDevices.Cellula.Properties.CellulaText.FunctionTest, core, armService, recordService, activityFactory)
        {
            // The base constructor has already run by this point, so this.Name holds whatever the
            // base set from the FunctionTest text. The workflow's name comes from it.
            this.Workflow = new FunctionalTestReportWorkflow(this.Name, activityFactory, mediaManager);
            this.DashBoard = new Lars3.WorkflowBase.WorkflowPro.StdDashboard.StdWorkflowDashboardActivity(this);
            // The handler is tagged TypeOfReport.FunctionalTests. Its report creator gets the same
            // core and armService instances that were handed to the base.
            this.CustomerReportFileHandler = new Lars3.WorkflowBase.WorkflowPro.Report.WorkflowProCustomerReportFileHandler(Lars3.TypeOfReport.FunctionalTests, new FunctionalTestReportReportCreator(core, armService), core, armService);
            // The rights path is paired with an error-styled instruction built from the
            // certificate-rights error text and the click-cancel text.
            this.SetCreateReportUserRight("DRM/ApplicationSettings/Application/View1/ServiceDocument125", new Lars3.Style.Controls.Instruction(Lars3.AnaNewDevices.Cellula.Properties.CellulaText.CertificateUserRightsError, Lars3.AnaNewDevices.Cellula.Properties.CellulaText.ClickCancel, Lars3.Style.Controls.InstructionCharacter.Error));
        }
    }
}
