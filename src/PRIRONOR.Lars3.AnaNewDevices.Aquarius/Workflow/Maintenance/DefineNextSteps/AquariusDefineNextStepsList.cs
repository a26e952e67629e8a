using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineNextSteps
{
    /// <summary>
    /// The choices of the define-next-steps step after the as-found tests: continue with the maintenance, repeat the adjustments, suspend the report or finish it; new items on every read.
    /// </summary>
    public class AquariusDefineNextStepsList : DefineNextStepsBaseList, IAquariusDefineNextStepsList
    {
        public override IEnumerable<IChecklistItem> Checklist
        {
            get
            {
                return new IChecklistItem[]
                {
                    new DefineNextStepsItem("A)", "Continue", "WorkflowBase:Continue", CreateOptions(), NextStepResult.Continue),
                    new DefineNextStepsItem("B)", "RepeatAdjustment", "Aquarius:RepeatAdjustment", CreateOptions(), NextStepResult.RepeatAdjustment),
                    new DefineNextStepsItem("C)", "Suspend", "WorkflowBase:Suspend", CreateOptions(), NextStepResult.Suspend),
                    new DefineNextStepsItem("D)", "Finish", "PRIRONOR.Lars3.Properties.Text:Finish", CreateOptions(), NextStepResult.Finish)
                };
            }
        }
    }
}
