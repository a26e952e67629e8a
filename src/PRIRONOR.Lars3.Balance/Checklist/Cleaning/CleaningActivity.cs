namespace PRIRONOR.Lars3.Balance.Checklist.Cleaning
{
    using System.Collections.Generic;

    using PRIRONOR.Lars3.Activity.Checklist;
    using PRIRONOR.Lars3.Balance.Properties;
    using PRIRONOR.Lars3.Record;

    /// <summary>
    /// Class CleaningActivity.
    /// </summary>
    public class CleaningActivity : ChecklistActivity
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
            get { return Text.CleaningTitle; }
        }

        /// <summary>
        /// Gets the checklist.
        /// </summary>
        /// <value>The checklist.</value>
        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        /// <summary>
        /// Gets the checklist options.
        /// </summary>
        /// <value>The checklist options.</value>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return CreateOptions(); }
        }

        /// <summary>
        /// Creates the options.
        /// </summary>
        /// <returns>Activity.Checklist.IChecklistItemOption[].</returns>
        private static IChecklistItemOption[] CreateOptions()
        {
            // Unlike the weight-chamber variant, the names here are text keys, and Done sets no
            // RelatedResult, so it keeps the property's default value.
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultDone" },
                new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable }
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CleaningActivity" /> class.
        /// </summary>
        /// <param name="recordService">The record service.</param>
        public CleaningActivity(IRecordService recordService) : base(ChecklistActivityState.Started, recordService)
        {
        }

        /// <summary>
        /// Called when [reset].
        /// </summary>
        protected override void OnReset()
        {
            // Rebuilt on each reset so that no item state survives a reset.
            this._items = new[]
            {
                new ChecklistItem("A)", "CleanSurrounding", "Balance:CleanSurrounding",  CreateOptions()),
                new ChecklistItem("B)", "SwitchToStandby", "Balance:SwitchToStandby",  CreateOptions()),
                new ChecklistItem("C)", "RemoveParts", "Balance:RemoveParts",  CreateOptions()),
                new ChecklistItem("D)", "CheckInternalWeight", "Balance:CheckInternalWeightAndHousing", CreateOptions()),
                new ChecklistItem("E)", "CleanInsideBalance", "Balance:CleanInsideBalance", CreateOptions()),
                new ChecklistItem("F)", "CloseBalance", "Balance:CloseBalance", CreateOptions()),
                new ChecklistItem("G)", "CleanBalanceHousing", "Balance:CleanBalanceHousing",  CreateOptions()),
                new ChecklistItem("H)", "CleanParts", "Balance:CleanParts",  CreateOptions()),
                new ChecklistItem("I)", "SwitchOnBalance", "Balance:SwitchOnBalance",  CreateOptions())
            };

            // Runs after the items are set, so the base reset sees the new list.
            base.OnReset();
        }
    }
}
