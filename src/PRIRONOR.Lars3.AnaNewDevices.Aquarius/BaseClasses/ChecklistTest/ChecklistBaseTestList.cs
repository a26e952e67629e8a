using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    /// <summary>
    /// Base of the lists of device tests a checklist test activity runs. Each test gets the same
    /// three options: passed, failed and not performed; a reset checks "not performed".
    /// </summary>
    public abstract class ChecklistBaseTestList
    {
        /// <summary>
        /// Gets the tests of the list in the order they are shown.
        /// </summary>
        public IEnumerable<IChecklistTestItem> TestList { get; protected set; }

        /// <summary>
        /// Builds the options of one test; a new array on each call, so items share no option objects.
        /// </summary>
        public IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new AquariusChecklistItemOption { Name = AquariusText.Passed, NameKey = "Aquarius:Passed", RelatedResult = ExecutorResult.Passed },
                new AquariusChecklistItemOption { Name = AquariusText.Failed, NameKey = "Aquarius:Failed", RelatedResult = ExecutorResult.Failed },
                new AquariusChecklistItemOption { Name = AquariusText.NotPerformed, NameKey = "Aquarius:NotPerformed", RelatedResult = ExecutorResult.NotAvailable, IsChecked = true }
            };
        }
    }
}
