/*
 * Defines the visual checks step as a checklist report activity with twelve items, A to L. They
 * cover the power supply with its cables and prongs, the rubber feet, screws, lid, housing,
 * touchscreen and display, and the adapter with its label and slot. Each item gets its own
 * five-answer option array, and OnReset rebuilds all items before the base reset.
 */
using System.Collections.Generic;

using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Checklist.VisualChecks
{
    public class VisualChecksActivity : ChecklistReportActivity
    {
        /// <summary>
        /// Null until the first OnReset; Checklist passes it through unchanged.
        /// </summary>
        private ChecklistItem[] _items;

        public override string Name
        {
            get { return CellulaText.Visualchecks; }
        }

        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return CreateOptions(); }
        }

        /// <summary>
        /// Called once per item and once per ChecklistOptions read, and returns new option objects
        /// each time. Pass and Replaced both count as Passed, Fail as Failed, NeedAttention as
        /// Attention and NA as NotAvailable. For example, an adapter marked Replaced still gives a
        /// passing result for item J.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new[]
            {
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult = ExecutorResult.Passed,
                },
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultFail",
                    RelatedResult = ExecutorResult.Failed,
                },
                 new ChecklistItemOption
                {
                    Name = "Balance:Replaced",
                    RelatedResult = ExecutorResult.Passed,
                },
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultNeedAttention",
                    RelatedResult = ExecutorResult.Attention,
                },
                new ChecklistItemOption
                {
                    Name = ("Balance:NA"),
                    RelatedResult = ExecutorResult.NotAvailable,

                }
            };
        }

        /// <summary>
        /// The activity starts in the Started state, and the record service is passed straight to
        /// the base class.
        /// </summary>
        public VisualChecksActivity(IRecordService recordService)
            : base(ChecklistActivityState.Started, recordService)
        {
        }

        protected override void OnReset()
        {
            // Replacing the array before base.OnReset() means the list holds no item objects from
            // the previous run after a reset.
            _items = new[]
            {
                 new ChecklistItem("A)",
                    "PowerSupplyIsOriginalTheCablesAndConnectorsAreNotDamaged",
                    "Cellula:PowerSupplyIsOriginalTheCablesAndConnectorsAreNotDamaged", CreateOptions()),
                                        
                new ChecklistItem("B)",
                     "ProngsAreCorrectCountrySpecific",
                     "Cellula:ProngsAreCorrectCountrySpecific", CreateOptions()),

                new ChecklistItem("C)",
                    "CableCanBeAssembledWithTheProngs",
                    "Cellula:CableCanBeAssembledWithTheProngs", CreateOptions()),

                 new ChecklistItem("D)",
                    "ThreeRubberFeetArePresentOnTheBottomOfTheDevice",
                    "Cellula:ThreeRubberFeetArePresentOnTheBottomOfTheDevice", CreateOptions()),

                new ChecklistItem("E)",
                    "ScrewsAreInPlaceAndTight",
                    "Cellula:ScrewsAreInPlaceAndTight", CreateOptions()),

                 new ChecklistItem("F)",
                    "LidOfTheDeviceIsProperlyMountedMovesSmoothlyAndClosesProperly",
                    "Cellula:LidOfTheDeviceIsProperlyMountedMovesSmoothlyAndClosesProperly", CreateOptions()),

                 new ChecklistItem("G)",
                    "HousingIsNotDamaged",
                    "Cellula:HousingIsNotDamaged", CreateOptions()),
                                        
                new ChecklistItem("H)",
                    "TouchscreenHasNoSignsOfWearOrDamage",
                    "Cellula:TouchscreenHasNoSignsOfWearOrDamage", CreateOptions()),

                new ChecklistItem("I)",
                    "DisplayHasNoDeadPixels",
                    "Cellula:DisplayHasNoDeadPixels", CreateOptions()),

                new ChecklistItem("J)",
                    "AdapterIsPresentAndNotDamaged",
                    "Cellula:AdapterIsPresentAndNotDamaged", CreateOptions()),

                 new ChecklistItem("K)",
                    "AdapterTypeLabelIsPresent",
                    "Cellula:AdapterTypeLabelIsPresent", CreateOptions()),

                 new ChecklistItem("L)",
                    "AdapterSlotIsFreeOfVisibleContaminationOrBuildupOfDustAndDirt",
                    "Cellula:AdapterSlotIsFreeOfVisibleContaminationOrBuildupOfDustAndDirt", CreateOptions()),
            };

            base.OnReset();
        }
    }
}
