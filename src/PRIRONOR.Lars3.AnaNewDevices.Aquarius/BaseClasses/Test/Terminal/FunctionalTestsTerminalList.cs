/*
 * Supplies one checklist group of terminal checks, with four lettered items from A) to D) plus a
 * group-level answer set. Each answer set offers pass, fail and not available, mapped to the
 * matching ExecutorResult values. The group's title key is set but ShowTitle hides it.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Terminal
{
    public class FunctionalTestsTerminalList : IFunctionalTestsTerminalList
    {
        /// <summary>
        /// Gets the terminal checks: display, touch, backlight and status light. Built again on
        /// every read, so no answer is shared between runs.
        /// </summary>
        public IEnumerable<IChecklistItems> ChecklistList
        {
            get
            {
                return new IChecklistItems[]
                {
                    new ChecklistItems
                    {
                        // The key is kept even though ShowTitle is false, so the group still
                        // carries a title if ShowTitle is turned on.
                        TitleNameKey = "Aquarius:TerminalTitle",
                        ShowTitle = false,
                        Checklist = new IChecklistItem[]
                        {
                            new ChecklistItem("A)", "", "Aquarius:DisplayWorksWithoutErrors", CreateOptions()),
                            new ChecklistItem("B)", "", "Aquarius:TouchFunctionalityWorksProperly", CreateOptions()),
                            new ChecklistItem("C)", "", "Aquarius:BacklightWorksWithoutError", CreateOptions()),
                            new ChecklistItem("D)", "", "Aquarius:StatusLightFunctionsProperly", CreateOptions())
                        },
                        Options = CreateOptions()
                    }
                };
            }
        }

        /// <summary>
        /// Returns a new three-option array on each call, so each item and the group get their own
        /// option objects and never share instances.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            var options = new[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed },
                new ChecklistItemOption { Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed },
                new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable }
            };
            return options;
        }
    }
}
