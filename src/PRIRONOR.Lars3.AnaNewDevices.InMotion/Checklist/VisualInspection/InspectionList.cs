/*
 * Fixed catalogue of the InMotion visual-inspection items and the result options each one offers.
 * Checklist builds twenty items on every access: five general checks labelled A) to E), and
 * fifteen device-specific ones with blank labels. VisualInspectionActivity filters these
 * blank-labelled items and relabels them by position. Every item gets its own option array from
 * CreateOptions, so checking an option on one item does not touch another.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Checklist.Inspection;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.VisualInspection
{
    public class InspectionList : IInspectionList, IUniqueExtension
    {
        public IEnumerable<IChecklistItem> Checklist
        {
            get
            {
                // Order matters: VisualInspectionActivity refers to items by index, with
                // HousingArm at 5 through RinsingStation at 19, so inserting or moving an entry
                // shifts those positions.
                return new[]
                {
                    new ChecklistItem("A)", "InspectPowerCable", "InMotion:InspectPowerCable", CreateOptions()),
                    new ChecklistItem("B)", "InspectPowerSocket", "InMotion:InspectPowerSocket", CreateOptions()),
                    new ChecklistItem("C)", "InspectUsbCable", "InMotion:InspectUsbCable", CreateOptions()),
                    new ChecklistItem("D)", "InspectHousingBase", "InMotion:InspectHousingBase", CreateOptions()),
                    new ChecklistItem("E)", "InspectHousingTower", "InMotion:InspectHousingTower", CreateOptions()),

                    new ChecklistItem("", "InspectHousingArm", "InMotion:InspectHousingArm", CreateOptions()),
                    new ChecklistItem("", "InspectRubberFeet", "InMotion:InspectRubberFeet", CreateOptions()),
                    new ChecklistItem("", "InspectTightScrews", "InMotion:InspectTightScrews", CreateOptions()),
                    new ChecklistItem("", "InspectPowerButton", "InMotion:InspectPowerButton", CreateOptions()),
                    new ChecklistItem("", "InspectStatusLed", "InMotion:InspectStatusLed", CreateOptions()),
                    new ChecklistItem("", "InspectSampleRack", "InMotion:InspectSampleRack", CreateOptions()),
                    new ChecklistItem("", "InspectSamplingPosition", "InMotion:InspectSamplingPosition", CreateOptions()),
                    new ChecklistItem("", "InspectPeripheralsWithTubes", "InMotion:InspectPeripheralsWithTubes", CreateOptions()),
                    new ChecklistItem("", "InspectProtectiveCover", "InMotion:InspectProtectiveCover", CreateOptions()),
                    new ChecklistItem("", "InspectVialSeal", "InMotion:InspectVialSeal", CreateOptions()),
                    new ChecklistItem("", "InspectOvenVialCompartment", "InMotion:InspectOvenVialCompartment", CreateOptions()),
                    new ChecklistItem("", "InspectNeedleUnit", "InMotion:InspectNeedleUnit", CreateOptions()),
                    new ChecklistItem("", "InspectTitrationHead", "InMotion:InspectTitrationHead", CreateOptions()),
                    new ChecklistItem("", "InspectDryingUnit", "InMotion:InspectDryingUnit", CreateOptions()),
                    new ChecklistItem("", "InspectRinsingStation", "InMotion:InspectRinsingStation", CreateOptions()),
                };
            }
        }

        public IChecklistItemOption[] CreateOptions()
        {
            // Five options: Pass and Replaced both map to ExecutorResult.Passed, Fail to Failed,
            // Need attention to Attention and N/A to NotAvailable. Each call returns a new array
            // of new option objects.
            return new IChecklistItemOption[] {
                new ChecklistItemOption() {Name = Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption() {Name = Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption() {Name = Text.Replaced, RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption() {Name = Text.ChecklistResultNeedAttention, RelatedResult = ExecutorResult.Attention},
                new ChecklistItemOption() {Name = Text.NA, RelatedResult = ExecutorResult.NotAvailable},
            };
        }
    }
}
