/*
 * Defines the visual checks checklist as a workflow checklist activity with seven steps, A through
 * G, each offering pass, fail, replaced, needs attention and not applicable. A reset rebuilds the
 * items with new options, cancel records Canceled, and finish moves to Finishing before the base
 * finish runs. The customer report gets a table with a row for each answered item. It also gets a
 * separate text entry that holds the answer to the lamp condition step, which is looked up by its
 * identifier.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.Checklist;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.CustomerReportXmlGenerators;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.VisualChecks
{
	public class VisualChecksActivity : WorkflowChecklistBaseActivity
    {
        /// <summary>
        /// Null until the first OnReset, and replaced with new items on each reset.
        /// </summary>
        private ChecklistItem[] _items;

        public override string Name => OsmanthusText.VisualChecksTitle;

	    /// <summary>
	    /// The list identifier is the visual checks enum member name, and it is also the key of the
	    /// report table.
	    /// </summary>
	    protected override string ListId => OsmanthusTest.VisualChecks.ToString();

	    public VisualChecksActivity(IRecordService recordService)
			: base(ChecklistActivityState.Started, recordService)
	    {
	    }

	    public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

	    /// <summary>
	    /// Returns a new array on each call, so no two items share option objects; Replaced maps to
	    /// Passed just as pass does.
	    /// </summary>
	    private static IChecklistItemOption[] CreateOptions()
	    {
	        return new IChecklistItemOption[]
	        {
	            new ChecklistItemOption {Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
	            new ChecklistItemOption {Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption {Name = "Balance:Replaced", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "Balance:ChecklistResultNeedAttention", RelatedResult = ExecutorResult.Attention},
                new ChecklistItemOption {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable}
	        };
	    }

        protected override void OnReset()
        {
            // Item B takes its text from an Osmanthus resource key while the others use
            // CommonBaseClasses keys; item G's identifier is the one the report looks up later.
            _items = new[]
            {
                new ChecklistItem("A", "PowerSupplyIsOriginal", "CommonBaseClasses:PowerSupplyIsOriginal", CreateOptions()),
                new ChecklistItem("B", "LidLockerInGoodCondition", "Osmanthus:LidLockerInGoodCondition", CreateOptions()),
                new ChecklistItem("C", "HousingLidAndBackCover", "CommonBaseClasses:HousingLidAndBackCover", CreateOptions()),
                new ChecklistItem("D", "ScrewsAreTight", "CommonBaseClasses:ScrewsAreTight", CreateOptions()),
                new ChecklistItem("E", "DisplayHasNoDamages", "CommonBaseClasses:DisplayHasNoDamages", CreateOptions()),
                new ChecklistItem("F", "CuvetteCarouselsHasNoDamages", "CommonBaseClasses:CuvetteCarouselsHasNoDamages", CreateOptions()),
                new ChecklistItem("G", "LampIsInGoodCondition", "CommonBaseClasses:LampIsInGoodCondition", CreateOptions())
            }.ToArray();

            // The base reset runs after the new items are in place.
            base.OnReset();
        }

		public override IEnumerable<IChecklistItem> Checklist => _items;

        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
        }

        protected override async Task OnCancelAsync()
        {
            // Result is Canceled before the base cancel is awaited.
            Result = ExecutorResult.Canceled;
            await base.OnCancelAsync();
        }

        public override async Task Finish()
        {
            // Switches to Finishing before the base finish runs, so the view model shows the
            // in-progress instruction while finishing.
            State = ChecklistActivityState.Finishing;
            await base.Finish();
        }

        protected override IEnumerable<ICustomerReportItem> GetChecklistTablesForCustomerReportItems()
        {
            var customerReportItems = new List<ICustomerReportItem>();
            // One table keyed by ListId and titled with the activity name, with check and result
            // column headers.
            Table visualChecksTable = (Table)TableBuilder.createTable(ListId, Name, OsmanthusText.Check, OsmanthusText.Result);
            foreach (var item in Checklist)
            {
                // Items without options are skipped; for the rest, First throws
                // InvalidOperationException if no option is checked.
                if (item.Options.Any())
                {
                    TableBuilder.addDataRowToTable(visualChecksTable, "", "", item.Text, item.Options
                        .First(option => option.IsChecked).Name);
                }
            }
            customerReportItems.Add(visualChecksTable);

            // Must match the identifier given to item G in OnReset; if no item carries it, the
            // First call below throws InvalidOperationException.
            const string identifier = "LampIsInGoodCondition";
            var lampItem = Checklist.First(x => x.Identifier == identifier);
            // Adds a text item keyed by the lamp identifier, whose value is the name key of the
            // lamp step's checked option, e.g. "Balance:ChecklistResultPass" when pass is chosen,
            // so that answer appears both in the table and on its own.
            var visualCheckslampIsInGoodConditionTable = new Text(identifier, "", lampItem.Options
                .First(x => x.IsChecked).Name);

            customerReportItems.Add(visualCheckslampIsInGoodConditionTable);
            return customerReportItems;
        }
	}
}
