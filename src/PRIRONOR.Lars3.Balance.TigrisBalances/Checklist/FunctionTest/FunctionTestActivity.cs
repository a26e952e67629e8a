/*
 * Defines a function check as a checklist of six lettered steps, from balance startup through
 * touch screen, display, adjustment, sensitivity and peripheral tests, each answered with pass,
 * fail or not available. The item array is built only in OnReset and exposed through Checklist, so
 * Checklist stays null until a reset has run.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Checklist.FunctionTest
{
    public class FunctionTestActivity : ChecklistActivity
    {
#region Variables

        /// <summary>
        /// Filled by OnReset; each reset replaces the whole array with new items rather than
        /// changing the existing ones.
        /// </summary>
        protected ChecklistItem[] _items;

#endregion Variables

#region Properties

        public override string Name
        {
            get { return Text.FunctionCheckTitle; }
        }

        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            // Builds a fresh option array on every read, so callers never share an array with the
            // items or with each other.
            get { return CreateOptions(); }
        }

#endregion Properties

#region Methods

        /// <summary>
        /// Each option pairs a resource key with the executor result it stands for: the pass key
        /// maps to Passed, the fail key to Failed and the not-available key to NotAvailable.
        /// </summary>
        protected static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultFail",
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption
                {
                    Name = "Balance:NA",
                    RelatedResult = ExecutorResult.NotAvailable
                },
            };
        }

#endregion Methods

#region Constructor

        /// <summary>
        /// The base is created in the Started state and receives the record service.
        /// </summary>
        public FunctionTestActivity(IRecordService recordService)
            : base(ChecklistActivityState.Started, recordService)
        {
        }

#endregion Constructor

        protected override void OnReset()
        {
            // Each item receives its own array from CreateOptions instead of one shared array.
            _items = new[]
            {
                new ChecklistItem("A)", "PerformStartupOfBalance", "Balance:PerformStartupOfBalance", CreateOptions()),
                new ChecklistItem("B)", "PerformTouchScreenTest", "Balance:PerformTouchScreenTest", CreateOptions()),
                new ChecklistItem("C)", "PerformDisplayTest", "Balance:PerformDisplayTest", CreateOptions()),
                new ChecklistItem("D)", "PerformAdjustment", "Balance:PerformAdjustment", CreateOptions()),
                new ChecklistItem("E)", "PerformSensitivityTest", "Balance:PerformSensitivityTest", CreateOptions()),
                new ChecklistItem("F)", "PerformPeripheralTest", "Balance:PerformPeripheralTest", CreateOptions()),                
            };

            // The items are replaced before the base reset runs, so base logic that reads
            // Checklist during the reset sees the new items.
            base.OnReset();
        }
    }
}
