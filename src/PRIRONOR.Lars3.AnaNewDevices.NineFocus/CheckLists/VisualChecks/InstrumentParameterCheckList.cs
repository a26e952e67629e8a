/*
 * Supplies the instrument parameter check as one untitled group of three lettered items: the
 * power-up sequence, whether the installed firmware is the most recent, and the date and time
 * setting. Each item and the group get a separate array from CreateOptions, all with the same
 * choices. The class is registered as the IInstrumentParameterCheckList implementation under its
 * own unique extension id.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.Components;
namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.CheckLists.VisualChecks
{
    [BalanceClassImplementation(typeof(IInstrumentParameterCheckList))]
    [UniqueExtension("F329EF73-EF4E-4148-A45D-39C3AB9EDF9E")]
    [RegisterType(typeof(IInstrumentParameterCheckList))]
    public class InstrumentParameterCheckList : IInstrumentParameterCheckList
    {
        #region Properties
        /// <inheritdoc />
        public IEnumerable<IChecklistItems> ChecklistList
        {
            // A fresh group is created on each access, so nothing set on a returned item carries
            // over to the next read.
            get
            {
                return new[]
                {
                    new ChecklistItems
                    {
                        TitleNameKey = "NineFocus:InstrumentParameterChecks",
                        ShowTitle = false,
                        Checklist = new[]
                        {
                            new ChecklistItem("A)", "", "NineFocus:PowerUpSequenceCorrect", CreateOptions(), true, null),
                            new ChecklistItem("B)", "", "NineFocus:MostRecentFirmwareVersionIsInstalled", CreateOptions(), true, null),
                            new ChecklistItem("C)", "", "NineFocus:CorrectDateTimeIsSet", CreateOptions(), true, null)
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
            // Replaced maps to Passed just as Pass does, while Need attention and N/A map to
            // Attention and NotAvailable, so only Fail yields Failed.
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
