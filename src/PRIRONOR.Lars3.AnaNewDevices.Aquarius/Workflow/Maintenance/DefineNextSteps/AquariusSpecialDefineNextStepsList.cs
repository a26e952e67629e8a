using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineNextSteps
{
    /// <summary>
    /// The choices of the define-next-steps step after the repeated adjustments: continue, suspend the report or finish it without further maintenance; new items on every read.
    /// </summary>
    public class AquariusSpecialDefineNextStepsList : DefineNextStepsBaseList, IAquariusSpecialDefineNextStepsList
    {
        public override IEnumerable<IChecklistItem> Checklist
        {
            get
            {
                return new IChecklistItem[]
                {
                    new DefineNextStepsItem("A)", "Continue", "WorkflowBase:Continue", CreateOptions(), NextStepResult.Continue),
                    new DefineNextStepsItem("B)", "Suspend", "WorkflowBase:Suspend", CreateOptions(), NextStepResult.Suspend),
                    new DefineNextStepsItem("C)", "FinishWithoutMaintenance", "PRIRONOR.Lars3.Properties.Text:Finish", CreateOptions(), NextStepResult.FinishWithoutMaintenance)
                };
            }
        }
    }
}
