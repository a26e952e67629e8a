/*
 * Supplies the instrument part of the NineFocus visual checks: one untitled group of five lettered
 * items, A) to E), each answered by choosing one of five result options. The ChecklistList getter
 * builds new objects on every read. CreateOptions is called once per item and once for the group,
 * so no option instance is shared between items or between reads.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using ChecklistItem = PRIRONOR.Lars3.Activity.Checklist.ChecklistItem;


namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.CheckLists.VisualChecks
{
    public class InstrumentChecksList : IInstrumentChecksList
    {
        #region Public Properties

        public IEnumerable<IChecklistItems> ChecklistList
        {
            get
            {
                // Only one group is returned. VisualChecksActivity turns each group into one
                // SingleChecklist, so this provider adds exactly one entry there.
                ChecklistItems[] checklistItems =
                {
                    new ChecklistItems
                    {
                        // With ShowTitle false, the group title is not shown. Items A) to E) carry
                        // the same five options as the group-level Options below.
                        TitleNameKey = "NineFocus:Instrument",
                        ShowTitle = false,
                        Checklist = new[]
                        {
                            new ChecklistItem("A)", "", "NineFocus:PowerSupplyCheck",
                                CreateOptions()),
                            new ChecklistItem("B)", "", "NineFocus:ScrewsCheck",
                                CreateOptions()),
                            new ChecklistItem("C)", "", "NineFocus:TerminalCheck",
                                CreateOptions()),
                            new ChecklistItem("D)", "", "NineFocus:HousingCheck",
                                CreateOptions()),
                            new ChecklistItem("E)", "", "NineFocus:ConnectorCheck",
                                CreateOptions()),
                        },
                        Options = CreateOptions()
                    }
                };
                return checklistItems;
            }
        }

        /// <summary>
        /// Builds a fresh five-option array. Pass and Replaced both map to ExecutorResult.Passed,
        /// Fail maps to Failed, NeedAttention to Attention and NA to NotAvailable, so an item
        /// marked as replaced counts as a pass in the result.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption()
                {
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption()
                {
                    Name = "Balance:ChecklistResultFail",
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption()
                {
                    Name = "Balance:Replaced",
                    RelatedResult = ExecutorResult.Passed
                },

                new ChecklistItemOption()
                {
                    Name = "Balance:ChecklistResultNeedAttention",
                    RelatedResult = ExecutorResult.Attention
                },

                new ChecklistItemOption()
                {
                    Name = "Balance:NA",
                    RelatedResult = ExecutorResult.NotAvailable
                }
            };
        }

        #endregion Public Properties
    }
}
