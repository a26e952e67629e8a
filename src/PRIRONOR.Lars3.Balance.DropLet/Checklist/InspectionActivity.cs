using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.Checklist;

namespace PRIRONOR.Lars3.Balance.DropLet.Checklist
{
    /// <summary>
    /// The InspectionActivity class.
    /// </summary>
    public class InspectionActivity : WorkflowChecklistBaseActivity
    {
        /// <summary>
        /// Null until OnReset assigns it. Checklist returns the field without a null check.
        /// </summary>
        private ChecklistItem[] _items;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="InspectionActivity" /> class.
        /// </summary>
        /// <param name="recordService">The record service.</param>
        /// <param name="customerReportFileHandler">The customer report file handler.</param>
        public InspectionActivity(IRecordService recordService, ICustomerReportFileHandler customerReportFileHandler)
            : base(ChecklistActivityState.Started, recordService, customerReportFileHandler, nameof(InspectionActivity), Text.InspectionTitle, Text.Task, Text.Result)
        {
        }

        /// <summary>
        /// Gets the Activity's name.
        /// </summary>
        public override string Name => Text.InspectionTitle;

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
        /// Resets this instance. Setting all values of this instance to their defaults
        /// </summary>
        protected override void OnReset()
        {
            // Five inspection items, A) to E), each given its own Pass/Fail/NA option array.
            // Resetting replaces the whole array and clears earlier results.
            _items = new[]
                     {
                       new ChecklistItem("A)", "CheckHousing", "DropLet:CheckHousing", CreateOptions(), true, null),
                       new ChecklistItem("B)", "CheckDraftCover", "DropLet:CheckDraftCover", CreateOptions(), true, null),
                       new ChecklistItem("C)", "VesselAndVesselLid", "DropLet:VesselAndVesselLid", CreateOptions(), true, null),
                       new ChecklistItem("D)", "VesselSupport", "DropLet:VesselSupport", CreateOptions(), true, null),
                       new ChecklistItem("E)", "AcDcAdapter", "DropLet:AcDcAdapter", CreateOptions(), true, null)
                     };
            
            // The items are replaced before the base reset so the base works on the new list.
            base.OnReset();
        }

        /// <summary>
        /// A new option array is returned on every call. Passed, Failed and NotAvailable each map to
        /// their ExecutorResult.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
                       {
                           new ChecklistItemOption()
                               {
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
    }
}
