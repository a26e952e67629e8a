using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Terminal
{
    public class FunctionalTestsTerminalList : IFunctionalTestsTerminalList
    {
        /// <summary>
        /// Every terminal checklist item offers pass, fail and N/A. N/A maps to NotActivated, so it
        /// is not counted as a failure.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            var options = new[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Pass },
                new ChecklistItemOption { Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Fail },
                new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.NotActivated }
            };
            return options;
        }
    }
}
