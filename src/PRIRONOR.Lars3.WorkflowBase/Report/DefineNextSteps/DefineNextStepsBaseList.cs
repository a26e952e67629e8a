using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Properties;

namespace PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps
{
    public abstract class DefineNextStepsBaseList : IDefineNextStepsList, IUniqueExtension
    {
        public abstract IEnumerable<IChecklistItem> Checklist { get; }

        public IChecklistItemOption[] CreateOptions()
        {
             // A new single Select option on every call, mapped to Passed; callers do not share
             // instances.
             return new IChecklistItemOption[]
            {
                new ChecklistItemOption() { Name = WorkflowBaseText.Select, RelatedResult = ExecutorResult.Passed }
            };
        }
    }
}
