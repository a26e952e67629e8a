using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Preparation
{
    /// <summary>
    /// The preparation of the maintenance workflow: the technician confirms that the service tools
    /// and the wear and spare parts are prepared (or not applicable). The answers go into the
    /// service record.
    /// </summary>
    public class PreparationActivity : ChecklistActivity
    {
        private ChecklistItem[] _items;

        public override string Name => AquariusText.PreparationTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public PreparationActivity(IRecordService recordService)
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
                new ChecklistItem("A)", "MakeSureServiceToolsArePrepared", "Aquarius:MakeSureServiceToolsArePrepared", CreateOptions()),
                new ChecklistItem("B)", "PrepareWearAndSpareParts", "Aquarius:PrepareWearAndSpareParts", CreateOptions())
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
