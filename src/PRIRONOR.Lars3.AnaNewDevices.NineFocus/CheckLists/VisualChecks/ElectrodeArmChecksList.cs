/*
 * Supplies the electrode arm visual check as one untitled checklist group of two lettered items:
 * A) for the arm's condition and B) for the screws. The group and each item get their own option
 * array from CreateOptions, so every answer offers the same five choices. The attributes register
 * the class as the IElectrodeArmChecksList implementation under its own unique extension id.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.Components;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.CheckLists.VisualChecks
{
    [BalanceClassImplementation(typeof(IElectrodeArmChecksList))]
    [UniqueExtension("4BE01CB5-C04D-46AA-8F26-482602374085")]
    [RegisterType(typeof(IElectrodeArmChecksList))]
    public class ElectrodeArmChecksList : IElectrodeArmChecksList
    {
        #region Properties
        /// <inheritdoc />
        public IEnumerable<IChecklistItems> ChecklistList
        {
            // Builds a new array and new items on every read, so anything set on a returned item
            // is not kept for the next read.
            get
            {
                return new[]
                {
                    new ChecklistItems
                    {
                        TitleNameKey = "NineFocus:ElectrodeArm",
                        ShowTitle = false,
                        Checklist = new[]
                        {
                            new ChecklistItem("A)", "", "NineFocus:ElectrodeArmConditionCheck", CreateOptions(), true, null),
                            new ChecklistItem("B)", "", "NineFocus:ScrewsCheck", CreateOptions(), true, null)
                        },
                        Options = CreateOptions()
                    }
                };
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates the checklist options.
        /// </summary>
        /// <returns>Checklist options.</returns>
        private static IChecklistItemOption[] CreateOptions()
        {
            // Five options map to four results: both Pass and Replaced count as Passed, so a
            // replaced part does not fail the check.
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption { Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed },
                new ChecklistItemOption { Name = "Balance:Replaced", RelatedResult = ExecutorResult.Passed },
                new ChecklistItemOption { Name = "Balance:ChecklistResultNeedAttention", RelatedResult = ExecutorResult.Attention },
                new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable }
            };
        }
        #endregion
    }
}
