/*
 * Holds the settings for the closing steps remark activity as public fields, filled with defaults
 * by the constructor through resetToDefault. resetToDefault overwrites every field: the localized
 * name, titles and instruction, five checklist items A to E each with an empty option array, no
 * checklist options, an empty media title and document number, and no device unloading. Each call
 * builds new arrays and a new Instruction, so references taken earlier keep the old objects.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.Properties;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark
{
    public class ClosingStepsRemarkConfiguration
    {
        #region Data

        public string Name;
        public string MediaInstructionTitle;
        public string MediaDocumentNumber;
        public string InstructionsTitle;
        public Instruction ClosingStepsInstruction;

        public ChecklistItem[] Items;

        public IEnumerable<IChecklistItemOption> ChecklistOptions;
        /// <summary>
        /// When true, ClosingStepsRemarkActivity.SetConfiguration starts unloading the device as
        /// soon as this configuration is applied.
        /// </summary>
        public bool disconnectDeviceWhenStartActivity;
        #endregion

        #region Logic
        public ClosingStepsRemarkConfiguration()
        {
            resetToDefault();
        }

        public void resetToDefault()
        {
            Name = WorkflowBaseText.ClosingSteps;
            InstructionsTitle = WorkflowBaseText.InstructionsTitle;
            MediaInstructionTitle = "";
            MediaDocumentNumber = "";
            ClosingStepsInstruction = new Instruction(WorkflowBaseText.ClosingStepsInstruction, WorkflowBaseText.ClickFinishInstruction);
            
            Items = new[]
            {
                new ChecklistItem("A", "AllItemsAreInPlaceAndTestEquipmentIsRemoved", "WorkflowBase:AllItemsAreInPlaceAndTestEquipmentIsRemoved", new IChecklistItemOption[0], true, null),
                new ChecklistItem("B", "MakeSureDeviceIsCleanAndReadyToUse", "WorkflowBase:MakeSureDeviceIsCleanAndReadyToUse", new IChecklistItemOption[0], true, null),
                new ChecklistItem("C", "MakeSureWorkEnvironmentIsClean", "WorkflowBase:MakeSureWorkEnvironmentIsClean", new IChecklistItemOption[0], true, null),
                new ChecklistItem("D", "InformCustomerAboutAnyDeviations", "WorkflowBase:InformCustomerAboutAnyDeviations", new IChecklistItemOption[0], true, null),
                new ChecklistItem("E", "CompletePrintServiceReport", "WorkflowBase:CompletePrintServiceReport", new IChecklistItemOption[0], true, null),
            };
            ChecklistOptions = new IChecklistItemOption[0];

            disconnectDeviceWhenStartActivity = false;
        }
        #endregion
    }
}
