/*
 * Defines the cleaning checklist as a workflow checklist activity. Each reset builds nine lettered
 * steps, A through I, and gives each step its own new pair of options, which map to Passed or
 * NotAvailable. The base class runs the lifecycle, and this class supplies the items through
 * Checklist, the option set through ChecklistOptions and the list identifier through ListId. On
 * cancel the result is set to Canceled before the base cancel runs. For the customer report, every
 * answered item becomes one row of a single table that holds the item text and the name of its
 * checked option.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.CustomerReportXmlGenerators;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.Cleaning
{
	public class CleaningActivity : WorkflowChecklistBaseActivity
    {
        #region Private Fields
        /// <summary>
        /// Null until OnReset first runs, so Checklist returns null before then; each later reset
        /// replaces it with new item instances.
        /// </summary>
        private ChecklistItem[] _items;
        #endregion

        #region Public Fields
        public override string Name => CommonBaseClassesText.CleaningTitle;

	    /// <summary>
	    /// The list identifier is the enum member name of the cleaning test, and the report table
	    /// is created under this same identifier.
	    /// </summary>
	    protected override string ListId => OsmanthusTest.Cleaning.ToString();
	    #endregion

	    #region Constructor
	    public CleaningActivity(IRecordService recordService)
            : base(ChecklistActivityState.Started, recordService)
        {
        }
        #endregion

        #region Public Methods
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

	    /// <summary>
	    /// Builds a new array on every call, so each checklist item gets its own option instances
	    /// and checking an option on one item cannot affect another; the done option maps to Passed
	    /// and the not-applicable option to NotAvailable.
	    /// </summary>
	    private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption {Name = "Balance:ChecklistResultDone", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable}
            };
        }

        protected override void OnReset()
        {
            // Recreates all nine items, which drops any previous answers; each item takes a letter
            // label, an identifier and a resource key for its text.
            _items = new[]
            {
                new ChecklistItem("A", "SwitchOffTheInstrument", "CommonBaseClasses:SwitchOffTheInstrument", CreateOptions()),
                new ChecklistItem("B", "CleanExternalPowerSupplyAdapter", "CommonBaseClasses:CleanExternalPowerSupplyAdapter", CreateOptions()),
                new ChecklistItem("C", "CleanHousingLidAndBackCover", "CommonBaseClasses:CleanHousingLidAndBackCover", CreateOptions()),
                new ChecklistItem("D", "CleanDisplay", "CommonBaseClasses:CleanDisplay", CreateOptions()),
                new ChecklistItem("E", "CleanStorageCompartment", "CommonBaseClasses:CleanStorageCompartment", CreateOptions()),
                new ChecklistItem("F", "CleanAnalysisCompartment", "CommonBaseClasses:CleanAnalysisCompartment", CreateOptions()),
                new ChecklistItem("G", "CleanCuvetteCarousels", "CommonBaseClasses:CleanCuvetteCarousels", CreateOptions()),
                new ChecklistItem("H", "CleanFanCover", "CommonBaseClasses:CleanFanCover", CreateOptions()),
                new ChecklistItem("I", "SwitchOnInstrument", "CommonBaseClasses:SwitchOnInstrument", CreateOptions())
            }.ToArray();

            // The base reset runs after _items is rebuilt, so any use of Checklist during the base
            // reset sees the new items.
            base.OnReset();
        }

		public override IEnumerable<IChecklistItem> Checklist => _items;

        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
        }
        /// <summary>
        /// Adds the free-text remark to the formatted result under the remarks title key.
        /// </summary>
        protected override void AppendRemarks(FormattedResult formattedResult)
		{
			formattedResult.AppendParameter(new Parameter { Key = "Base:RemarksTitle", Value = Remark });
		}

        protected override async Task OnCancelAsync()
        {
            // Result is set before the base cancel is awaited, so the Canceled outcome is already
            // in place while the base cancel runs.
            Result = ExecutorResult.Canceled;
            await base.OnCancelAsync();
        }

        public override async Task Finish()
        {
            // Puts the state to Finishing before the base finish so the UI shows the
            // in-progress instruction.
            State = ChecklistActivityState.Finishing;
            await base.Finish();
        }

        protected override IEnumerable<ICustomerReportItem> GetChecklistTablesForCustomerReportItems()
        {
            var customerReportItems = new List<ICustomerReportItem>();
            // Creates one table keyed by ListId and titled with the activity name, with the
            // cleaning task and result column headers.
            Table cleaningChecksTable = (Table)TableBuilder.createTable(ListId, Name, OsmanthusText.CleaningTask, OsmanthusText.Result);
            foreach (var item in Checklist)
            {
                // Items without options are skipped; for an item with options, First throws
                // InvalidOperationException if none is checked, so every item needs an answer
                // before the report is built, and if several are checked the earliest in option
                // order is reported.
                if (item.Options.Any())
                {
                    // Leaves the first two cells empty and fills the item text and the checked
                    // option's name key, e.g. a step answered as done gets
                    // "Balance:ChecklistResultDone".
                    TableBuilder.addDataRowToTable(cleaningChecksTable, "", "", item.Text, item.Options
                        .First(option => option.IsChecked).Name);
                }
            }
            customerReportItems.Add(cleaningChecksTable);
            return customerReportItems;
        }
        #endregion

    }
}
