using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Recommendations
{
    /// <summary>
    /// A closing step of the maintenance workflow: the technician's recommendations to the customer,
    /// written as the remark, and confirmed as given (or not applicable). They go into the service
    /// record.
    /// </summary>
    public class RecommendationsActivity : ChecklistActivity
    {
        private ChecklistItem[] _items;

        public override string Name => AquariusText.RecommendationsTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public RecommendationsActivity(IRecordService recordService)
            : base(ChecklistActivityState.Started, recordService)
        {
        }

        protected override void OnReset()
        {
            _items = new[]
            {
                new ChecklistItem("A)", "Recommendations", "Aquarius:RecommendationsTitle", CreateOptions())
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
