using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.Checklist;

namespace PRIRONOR.Lars3.Balance.DropLet.Checklist
{
    /// <summary>
    /// The FunctionCheckActivity class.
    /// </summary>
    public class FunctionCheckActivity : WorkflowChecklistBaseActivity
    {
        /// <summary>
        /// Null until OnReset runs. Checklist hands this array out directly.
        /// </summary>
        private ChecklistItem[] _items;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionCheckActivity" /> class.
        /// </summary>
        /// <param name="recordService">The record service.</param>
        /// <param name="customerReportFileHandler">The customer report file handler.</param>
        public FunctionCheckActivity(IRecordService recordService, ICustomerReportFileHandler customerReportFileHandler)
            : base(ChecklistActivityState.Started, recordService, customerReportFileHandler, nameof(FunctionCheckActivity), Text.FunctionCheckTitle, Text.Task, Text.Result)
        {
        }

        /// <summary>
        /// Gets the Activity's name.
        /// </summary>
        public override string Name => Text.FunctionCheckTitle;

        /// <summary>
        /// Gets a List of IChecklistItems containing all Required checklist items.
        /// </summary>
        /// <value> The checklist. </value>
        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Gets the available checklist options for this activity
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        /// <summary>
        /// Function check items can be answered Passed, Failed or NotAvailable. A new array is built
        /// on every call so items never share option instances.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption()
                {
                    // Display names come from Text, so they follow the localized resources.
                    Name = Text.ChecklistResultPass,
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption()
                {
                    Name = Text.ChecklistResultFail,
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption()
                {
                    Name = Text.NA,
                    RelatedResult = ExecutorResult.NotAvailable
                }
            };
        }
        
        /// <summary>
        /// Resets this instance. Setting all values of this instance to their defaults
        /// </summary>
        protected override void OnReset()
        {
            // A single startup item. Reassigning the array on reset drops any earlier answer.
            _items = new[]
                       {
                           new ChecklistItem("A)", "PerformStartupOfBalance", "DropLet:PerformStartupOfBalance", CreateOptions(), true, null),
                       };
            
            // Called after the items are replaced so the base reset works on the fresh list.
            base.OnReset();
        }
    }
}
