using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.Checklist;

namespace PRIRONOR.Lars3.Balance.DropLet.Checklist
{
    /// <summary>
    /// The CleaningActivity class.
    /// </summary>
    public class CleaningActivity : WorkflowChecklistBaseActivity
    {
        /// <summary>
        /// Stays null until OnReset first runs, and Checklist returns it as is, so reading
        /// Checklist before the first reset yields null.
        /// </summary>
        private ChecklistItem[] _items;

        /// <summary>
        /// Initializes a new instance of the <see cref="CleaningActivity" /> class.
        /// </summary>
        /// <param name="recordService">The record service.</param>
        /// <param name="customerReportFileHandler">The customer report file handler.</param>
        public CleaningActivity(IRecordService recordService, ICustomerReportFileHandler customerReportFileHandler)
            : base(ChecklistActivityState.Started, recordService, customerReportFileHandler, nameof(CleaningActivity), Text.Cleaning, Text.Task, Text.Status)
        {
        }

        /// <summary>
        /// Gets the Activity's name.
        /// </summary>
        public override string Name => Text.CleaningTitle;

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
        /// Cleaning offers only two answers: done maps to Passed and not applicable maps to
        /// NotAvailable. There is no Failed option. Each call builds new option objects, so no two
        /// items share an option instance.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
                       {
                           new ChecklistItemOption()
                               {
                                   // This option is named by a resource key string, while the
                                   // other activities use Text properties.
                                   Name = "Balance:ChecklistResultDone",
                                   RelatedResult = ExecutorResult.Passed
                               },
                           new ChecklistItemOption()
                               {
                                   Name = "Balance:NA",
                                   RelatedResult = ExecutorResult.NotAvailable
                               }
                       };
        }

        /// <summary>
        /// Resets this instance. Setting all values of this instance to their defaults
        /// </summary>
        protected override void OnReset()
        {
            // Assigning a new array discards every answer from the previous run. The letters A) to
            // E) set the order the technician sees, and each item gets its own option array from
            // CreateOptions.
            _items = new[]
                       {
                           new ChecklistItem("A)", "CleanSurrounding", "Balance:CleanSurrounding", CreateOptions(), true, null),
                           new ChecklistItem("B)", "SwitchToStandby", "Balance:SwitchToStandby", CreateOptions(), true, null),
                           new ChecklistItem("C)", "RemoveParts", "DropLet:RemoveParts", CreateOptions(), true, null),
                           new ChecklistItem("D)", "CleanBalanceHousing", "Balance:CleanBalanceHousing", CreateOptions(), true, null),
                           new ChecklistItem("E)", "CleanParts", "Balance:CleanParts", CreateOptions(), true, null),
                       };
            
            // Runs after _items is rebuilt, so anything the base reset reads through Checklist
            // sees the new items.
            base.OnReset();
        }
    }
}
