/*
 * Holds a plugin's name plus its application and algorithm version strings as settable properties.
 */
using System.Collections.Generic;

using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Checklist.Cleaning
{
    public class CleaningActivity : ChecklistReportActivity
    {
        /// <summary>
        /// Null until OnReset first runs, so Checklist yields null before then.
        /// </summary>
        private ChecklistItem[] _items;

        public override string Name
        {
            get { return CellulaText.CleaningActivityName; }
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
        /// Builds a fresh array on each call, so the items and ChecklistOptions never share option
        /// objects. "Balance:Done" counts as Passed and "Balance:NA" as NotAvailable.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new[]
            {
                new ChecklistItemOption
                {
                    Name = "Balance:Done",
                    RelatedResult = ExecutorResult.Passed,
                },
                new ChecklistItemOption
                {
                    Name = ("Balance:NA"),
                    RelatedResult = ExecutorResult.NotAvailable,
                }
            };
        }

        public CleaningActivity(IRecordService recordService)
            : base(ChecklistActivityState.Started, recordService)
        {
        }

        protected override void OnReset()
        {
            // The array is replaced before base.OnReset() runs, so a reset drops the previous item
            // objects and their options.
            _items = new[]
            {
                new ChecklistItem("A)", 
                    "CleanExternalPowerSupplyAdapterAndCables", 
                    "Cellula:CleanExternalPowerSupplyAdapterAndCables", CreateOptions()),

                new ChecklistItem("B)",
                    "CleanHousingAndLidFeet",
                    "Cellula:CleanHousingAndLidFeet", CreateOptions()),

                 new ChecklistItem("C)",
                    "CleanTheSensorsAndAdapterSlot",
                    "Cellula:CleanTheSensorsAndAdapterSlot", CreateOptions()),
            };

            base.OnReset();
        }
    }
}
