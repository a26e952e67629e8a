/*
 * A checklist item that carries the NextStepResult given at construction; the next-steps activity
 * copies it into EnumResult when this item is checked.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps
{
    public class DefineNextStepsItem : ChecklistItemBase
    {
        public NextStepResult RelatedEnumResult { get; private set; }

        public DefineNextStepsItem(string index, string identifier, string textKey, IChecklistItemOption[] options, NextStepResult relatedEnumResult) :
            base(index, identifier, textKey, options, true, null)
        {
            RelatedEnumResult = relatedEnumResult;
        }
    }
}
