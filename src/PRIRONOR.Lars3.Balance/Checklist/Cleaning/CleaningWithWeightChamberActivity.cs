/*
 * Defines a nine-step cleaning checklist for a balance with an internal weight chamber, which
 * starts in the Started state and hands the record service to the base activity. Each reset
 * rebuilds the item array and gives every item its own pair of result options. Checklist exposes
 * the array built by the latest OnReset, since _items is assigned nowhere else. Steps D) to F)
 * deal with the internal weight and its chamber, while the rest match the plain cleaning activity.
 */
namespace PRIRONOR.Lars3.Balance.Checklist.Cleaning
{
    using System.Collections.Generic;

    using PRIRONOR.Lars3.Activity.Checklist;
    using PRIRONOR.Lars3.Balance.Properties;
    using PRIRONOR.Lars3.Record;

    /// <summary>
    /// Class CleaningWithWeightChamberActivity.
    /// </summary>
    public class CleaningWithWeightChamberActivity : ChecklistActivity
    {
        /// <summary>
        /// The checklist items
        /// </summary>
        private ChecklistItem[] _items;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public override string Name
        {
            // This is the same title text as CleaningActivity, so both cleaning variants show the
            // same name.
            get { return Text.CleaningTitle; }
        }

        /// <summary>
        /// Gets the checklist.
        /// </summary>
        /// <value>The checklist.</value>
        public override IEnumerable<IChecklistItem> Checklist
        {
            // Returns the stored array itself; a reset replaces it as a whole rather than changing
            // its items.
            get { return _items; }
        }

        /// <summary>
        /// Gets the checklist options.
        /// </summary>
        /// <value>The checklist options.</value>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            // Every read builds a new two-element array, so these options are never the instances
            // held by any item.
            get { return CreateOptions(); }
        }

        /// <summary>
        /// Creates the options.
        /// </summary>
        /// <returns>Activity.Checklist.IChecklistItemOption[].</returns>
        private static IChecklistItemOption[] CreateOptions()
        {
            // Both option names come from Text resources, and each option has a related result:
            // done maps to Passed and not applicable maps to NotAvailable.
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = Text.ChecklistResultDone, RelatedResult = ExecutorResult.Passed },
                new ChecklistItemOption { Name = Text.NA, RelatedResult = ExecutorResult.NotAvailable }
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CleaningWithWeightChamberActivity"/> class.
        /// </summary>
        /// <param name="recordService">The record service.</param>
        public CleaningWithWeightChamberActivity(IRecordService recordService) : base(ChecklistActivityState.Started, recordService)
        {
        }

        /// <summary>
        /// Called when on reset.
        /// </summary>
        protected override void OnReset()
        {
            // CreateOptions is called once per item so that no two items share option instances;
            // the letters A) to I) give the order in which the steps are shown.
            this._items = new[]
            {
                new ChecklistItem("A)", "CleanSurrounding", "Balance:CleanSurrounding",  CreateOptions()),
                new ChecklistItem("B)", "SwitchToStandby", "Balance:SwitchToStandby",  CreateOptions()),
                new ChecklistItem("C)", "RemoveParts", "Balance:RemoveParts",  CreateOptions()),
                new ChecklistItem("D)", "CheckInternalWeight", "Balance:CheckInternalWeight", CreateOptions()),
                new ChecklistItem("E)", "CleanInternalWeight", "Balance:CleanInternalWeight", CreateOptions()),
                new ChecklistItem("F)", "CloseInternalWeightChamber", "Balance:CloseInternalWeightChamber", CreateOptions()),
                new ChecklistItem("G)", "CleanBalanceHousing", "Balance:CleanBalanceHousing",  CreateOptions()),
                new ChecklistItem("H)", "CleanParts", "Balance:CleanParts",  CreateOptions()),
                new ChecklistItem("I)", "SwitchOnBalance", "Balance:SwitchOnBalance",  CreateOptions())
            };

            // The items are replaced before the base reset runs, so the base logic works with the
            // new list.
            base.OnReset();
        }
    }
}
