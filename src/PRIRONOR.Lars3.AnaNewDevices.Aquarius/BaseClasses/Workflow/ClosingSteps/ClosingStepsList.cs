using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.ClosingSteps
{
    /// <summary>
    /// The closing steps of a maintenance: the bottles are connected again, and the titrator is
    /// disconnected so that it returns to the customer's mode. New items (and answers) on every read.
    /// </summary>
    public class ClosingStepsList : IClosingStepsList, IUniqueExtension
    {
        public ClosingStepsList()
        {
        }

        public IEnumerable<IChecklistItem> Checklist
        {
            get
            {
                return new IChecklistItem[]
                {
                    new ChecklistItem("A)", "WasteAndSolventBottlesAreConnected", "Aquarius:WasteAndSolventBottlesAreConnected", CreateOptions()),
                    new ChecklistItem("B)", "DisconnectToBringTitratorToUserMode", "Aquarius:DisconnectToBringTitratorToUserMode", CreateOptions())
                };
            }
        }

        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultDone", RelatedResult = ExecutorResult.Passed },
                new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable }
            };
        }
    }
}
