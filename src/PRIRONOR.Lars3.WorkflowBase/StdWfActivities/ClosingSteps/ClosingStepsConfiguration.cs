/*
 * Holds the closing-steps settings: display name, checklist items, item options, and whether
 * applying the configuration unloads the device. The constructor goes through resetToDefault, so
 * new and reset instances hold the same five default items.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingSteps
{
    public class ClosingStepsConfiguration
    {
        public string Name;
        public IEnumerable<IChecklistItem> Items;
        public IEnumerable<IChecklistItemOption> ChecklistOptions;
        public bool disconnectDeviceWhenStartActivity;

        public ClosingStepsConfiguration()
        {
            resetToDefault();
        }

        public void resetToDefault()
        {
            Name = Properties.WorkflowBaseText.ClosingSteps;
            // A new list is built on each call, so a list taken from an earlier state stays
            // unchanged.
            Items = new List<IChecklistItem>
            {
                new ChecklistItem("A", "AllItemsAreInPlaceAndTestEquipmentIsRemoved", "WorkflowBase:AllItemsAreInPlaceAndTestEquipmentIsRemoved"),
                new ChecklistItem("B", "MakeSureDeviceIsCleanAndReadyToUse", "WorkflowBase:MakeSureDeviceIsCleanAndReadyToUse"),
                new ChecklistItem("C", "MakeSureWorkEnvironmentIsClean", "WorkflowBase:MakeSureWorkEnvironmentIsClean"),
                new ChecklistItem("D", "InformCustomerAboutAnyDeviations", "WorkflowBase:InformCustomerAboutAnyDeviations"),
                new ChecklistItem("E", "CompletePrintServiceReport", "WorkflowBase:CompletePrintServiceReport")
            };
            ChecklistOptions = System.Array.Empty<IChecklistItemOption>();
            disconnectDeviceWhenStartActivity = false;
        }
    }
}
