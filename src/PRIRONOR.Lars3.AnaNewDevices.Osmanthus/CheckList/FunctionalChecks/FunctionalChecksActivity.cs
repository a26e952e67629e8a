/*
 * Defines the functional checks checklist as a workflow checklist activity with two steps, A and
 * B. Each step is answered with one of five options: pass, fail, replaced, needs attention or not
 * applicable. The activity needs the core and the device communication, and both are checked for
 * null at construction. Before the base initialization it disconnects the device if the core
 * reports a connection, and it ignores any error from that attempt. For the customer report it
 * builds one table with a row for each answered item.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.Checklist;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.CustomerReportXmlGenerators;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.FunctionalChecks
{
	public class FunctionalChecksActivity : WorkflowChecklistBaseActivity
	{
	    /// <summary>
	    /// Read only for its CoreState during initialization.
	    /// </summary>
	    private readonly ICore _core;
	    /// <summary>
	    /// Used only to disconnect the device during initialization.
	    /// </summary>
	    private readonly IDeviceCommunication _deviceCommunication;
	    private ChecklistItem[] _items;

	    public override string Name => CommonBaseClassesText.FunctionalChecksTitle;

	    protected override string ListId => OsmanthusTest.FunctionalChecks.ToString();

	    /// <summary>
	    /// A null core or device communication is rejected with ArgumentNullException, so both
	    /// fields are non-null for the life of the activity.
	    /// </summary>
	    public FunctionalChecksActivity(IRecordService recordService, ICore core, IDeviceCommunication deviceCommunication)
            : base(ChecklistActivityState.Started, recordService)
        {
            if (core == null)
            {
                throw new System.ArgumentNullException("core");
            }
            if (deviceCommunication == null)
            {
                throw new System.ArgumentNullException("deviceCommunication");
            }
            _core = core;
            _deviceCommunication = deviceCommunication;
        }

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

	    /// <summary>
	    /// A new array on each call keeps each item's checked state separate. Replaced maps to
	    /// Passed just as pass does, so both count as passing; fail maps to Failed and needs
	    /// attention maps to Attention.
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
	        // Rebuilds both items with new options, so answers from a previous run are cleared
	        // before the base reset.
	        _items = new[]
	        {
                new ChecklistItem("A", "TouchScreenIsResponsive", "CommonBaseClasses:TouchScreenIsResponsive", CreateOptions()),
                new ChecklistItem("B", "FanIsRotatingNormally", "CommonBaseClasses:FanIsRotatingNormally", CreateOptions())
            }.ToArray();

            base.OnReset();	        
	    }

		public override IEnumerable<IChecklistItem> Checklist => _items;

	    protected override async Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
	    {
	        // Disconnects only when the core is Connected; any exception from the disconnect,
	        // cancellation included, is caught and discarded so that the base initialization still
	        // runs.
	        try
	        {
	            if (_core.CoreState == CoreState.Connected)
	            {
	                await _deviceCommunication.DisconnectAsync(cancellationToken);
	            }
	        }
	        catch
	        {
	        }
            // Runs after the disconnect attempt whether it succeeded, failed or was skipped.
            await base.OnInitializeAsync(cancellationToken);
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
            // Result is Canceled before the base cancel is awaited.
            Result = ExecutorResult.Canceled;
            await base.OnCancelAsync();
        }

        public override async Task Finish()
        {
            // Sets the state to Finishing before finishing so the instruction and Proceed state
            // update through the view model.
            State = ChecklistActivityState.Finishing;
            await base.Finish();
        }

        protected override IEnumerable<ICustomerReportItem> GetChecklistTablesForCustomerReportItems()
        {
            var customerReportItems = new List<ICustomerReportItem>();
            // The table is keyed by ListId and titled with the generic checklist text rather than
            // the activity name, with check and result column headers.
            Table functionalChecksTable = (Table)TableBuilder.createTable(ListId, OsmanthusText.Checklist, OsmanthusText.Check, OsmanthusText.Result);
            foreach (var item in Checklist)
            {
                // Skips items with no options; an item with options but none checked makes First
                // throw InvalidOperationException.
                if (item.Options.Any())
                {
                    // Adds a row with two empty leading cells, followed by the item text and the
                    // checked option's name key.
                    TableBuilder.addDataRowToTable(functionalChecksTable, "", "", item.Text, item.Options
                        .First(option => option.IsChecked).Name);
                }
            }
            customerReportItems.Add(functionalChecksTable);
            return customerReportItems;
        }
    }
}
