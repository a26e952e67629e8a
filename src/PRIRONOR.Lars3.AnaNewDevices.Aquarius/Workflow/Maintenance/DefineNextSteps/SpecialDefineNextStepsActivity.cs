using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineNextSteps
{
    /// <summary>
    /// The define-next-steps step after the repeated adjustments: continue, suspend the report or finish it without further maintenance. The choice is written to the maintenance report as its workflow control.
    /// </summary>
    public class SpecialDefineNextStepsActivity : DefineNextStepsBaseActivity
    {
        /// <summary>
        /// The key of this step's result among the finished results of a resumed report.
        /// </summary>
        public static readonly string UniqueExtension = "SpecialDefineNextSteps";

        public SpecialDefineNextStepsActivity(IRecordService recordService, IAquariusSpecialDefineNextStepsList defineNextStepsList, IAquariusCustomerReportFileHandler customerReportFileHandler)
            : base(recordService, defineNextStepsList, customerReportFileHandler)
        {
        }
    }
}
