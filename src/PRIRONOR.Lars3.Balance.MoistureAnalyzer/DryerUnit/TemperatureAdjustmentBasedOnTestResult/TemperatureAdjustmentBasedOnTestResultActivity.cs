/*
 * Builds a one-item pass or fail checklist for a temperature adjustment and writes the chosen
 * result and the remark into a formatted record. OnReset creates or clears the item, Checklist and
 * ChecklistOptions expose it to the base ChecklistActivity, and the two Append overrides fill the
 * FormattedResult they are given. Checklist returns null until OnReset has run at least once.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Record;
using System.Collections.Generic;
using System.Linq;



namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureAdjustmentBasedOnTestResult
{
    /// <summary>
    /// Adjustment variant that records only a pass or fail result, with no setup steps and no model
    /// check.
    /// </summary>
    public class TemperatureAdjustmentBasedOnTestResultActivity : ChecklistActivity
    {
        /// <summary>
        /// Null until the first OnReset; afterwards it holds the single result item, whose options
        /// carry the pass or fail choice.
        /// </summary>
        private ChecklistItem[] _items;

        public override string Name => MoistureAnalyzerText.TemperatureAdjustmentBasedOnTestResultActivityTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Returns a fresh pair of options on every read, separate from the instances inside the
        /// result item, so checking these does not change the item.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        /// <summary>
        /// Pass maps to ExecutorResult.Passed and Fail to ExecutorResult.Failed; the name keys
        /// match the values written to the report.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed},
            };
        }

        /// <summary>
        /// Starts in the Started state with an empty checklist; only a reset builds the item.
        /// </summary>
        public TemperatureAdjustmentBasedOnTestResultActivity(IRecordService recordService) : base(ChecklistActivityState.Started, recordService)
        {
            
        }

        /// <summary>
        /// Items are created on the first reset and afterwards only unchecked, keeping the same
        /// option instances across resets.
        /// </summary>
        protected override void OnReset()
        {
            if (_items == null)
            {
                _items = new[]
                {
                    new ChecklistItem("A)", "TemperatureAdjustmentResult", "MoistureAnalyzer:TemperatureAdjustmentResult",CreateOptions(),true),
                };
            }
            else
            {
                foreach (var checklistItem in _items)
                {
                    foreach (var checklistItemOption in checklistItem.Options)
                    {
                        checklistItemOption.IsChecked = false;
                    }
                }
            }

            // The base reset runs last, so it sees the item list already built or cleared.
            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            // The report needs a checked option on every item that has options; otherwise First
            // throws.
            foreach (var item in Checklist)
            {
                if (item.Options.Any())
                {
                    // Each row uses the item's text key as label and the name key of the first
                    // checked option, for example the fail key when Fail is checked.
                    formattedResult.AppendParameter(new TranslatableParameter { Key = item.TextKey, Value = item.Options.First(option => option.IsChecked).NameKey });
                }
            }
        }

        protected override void AppendRemarks(FormattedResult formattedResult)
        {
            // The remark is added as a plain Parameter, unlike the translatable checklist rows.
            formattedResult.AppendParameter(new Parameter { Key = "Base:RemarksTitle", Value = Remark });
        }
    }
}
