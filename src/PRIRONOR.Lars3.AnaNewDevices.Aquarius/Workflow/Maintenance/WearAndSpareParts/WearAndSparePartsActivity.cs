using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.WearAndSpareParts
{
    /// <summary>
    /// A closing step of the maintenance workflow: the technician confirms that the wear and spare
    /// parts the maintenance report lists (from the failed visual checks) are prepared for the
    /// customer, or that none apply. The answers go into the service record.
    /// </summary>
    public class WearAndSparePartsActivity : ChecklistActivity
    {
        private ChecklistItem[] _items;

        public override string Name => AquariusText.WearAndSparePartsTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public WearAndSparePartsActivity(IRecordService recordService)
            : base(ChecklistActivityState.Started, recordService)
        {
        }

        /// <summary>
        /// New items (and answers) on every reset.
        /// </summary>
        protected override void OnReset()
        {
            _items = new[]
            {
                new ChecklistItem("A)", "PrepareWearAndSpareParts", "Aquarius:PrepareWearAndSpareParts", CreateOptions())
            };
            base.OnReset();
        }

        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultDone", RelatedResult = ExecutorResult.Passed },
                new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable }
            };
        }
    }
}
