using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Workflow.Maintenance
{
    /// <summary>
    /// The next steps after the inspection: continue with the tests or suspend the job.
    /// </summary>
    public class DefineNextStepsActivity : DefineNextStepsBaseActivity
    {
        public DefineNextStepsActivity(IRecordService recordService, IInMotionDefineNextStepsList defineNextStepsList, ICustomerReportFileHandler customerReportFileHandler)
            : base(recordService, defineNextStepsList, customerReportFileHandler)
        {
        }
    }

    /// <summary>
    /// The next steps after the tests and adjustments: continue with the closing steps or suspend.
    /// </summary>
    public class SpecialDefineNextStepsActivity : DefineNextStepsBaseActivity
    {
        public SpecialDefineNextStepsActivity(IRecordService recordService, IInMotionDefineNextStepsList defineNextStepsList, ICustomerReportFileHandler customerReportFileHandler)
            : base(recordService, defineNextStepsList, customerReportFileHandler)
        {
        }
    }

    public interface IInMotionDefineNextStepsList : IDefineNextStepsList { }

    public class InMotionDefineNextStepsList : DefineNextStepsBaseList, IInMotionDefineNextStepsList
    {
        public override IEnumerable<IChecklistItem> Checklist
        {
            get
            {
                return new IChecklistItem[]
                {
                    new DefineNextStepsItem("A)", "Continue", "WorkflowBase:Continue", CreateOptions(), NextStepResult.Continue),
                    new DefineNextStepsItem("B)", "Suspend", "WorkflowBase:Suspend", CreateOptions(), NextStepResult.Suspend)
                };
            }
        }
    }
}
