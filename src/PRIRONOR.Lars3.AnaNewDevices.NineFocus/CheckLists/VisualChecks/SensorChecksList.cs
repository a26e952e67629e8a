/*
 * Supplies the sensor visual check as one untitled group with three lettered items for the pH
 * electrode, the conductivity sensor and the ODO sensor. Every item and the group get their own
 * copy of the same five options from CreateOptions. The registration attributes bind the class to
 * ISensorChecksList.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.Components;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.CheckLists.VisualChecks
{
    [BalanceClassImplementation(typeof(ISensorChecksList))]
    [UniqueExtension("D8E36ECF-9A4E-44D9-B276-678DAE2E3F72")]
    [RegisterType(typeof(ISensorChecksList))]
    public class SensorChecksList : ISensorChecksList
    {
        #region Properties
        /// <inheritdoc />
        public IEnumerable<IChecklistItems> ChecklistList
        {
            // New objects are built on each read, so a caller must keep the returned sequence to
            // keep any state set on its items.
            get
            {
                return new[]
                {
                    new ChecklistItems
                    {
                        // With ShowTitle set to false, this group's title key is not shown.
                        TitleNameKey = "NineFocus:Sensor",
                        ShowTitle = false,
                        Checklist = new[]
                        {
                            new ChecklistItem("A)", "", "NineFocus:PhElectrodeCheck", CreateOptions(), true, null),
                            new ChecklistItem("B)", "", "NineFocus:ConductivitySensorCheck", CreateOptions(), true, null),
                            new ChecklistItem("C)", "", "NineFocus:OdoSensorCheck", CreateOptions(), true, null)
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
            // Each call returns a separate array, so no two items share an option instance; Pass
            // and Replaced give Passed, Fail gives Failed, Need attention gives Attention and N/A
            // gives NotAvailable.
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
