/*
 * Activity that reads the lamp usage counter from the device and lets the user reset it. It uses
 * the same device address and record key as the UV and VIS lamp-usage setting activities.
 * Initialization reads the device value first and then builds the edit property. A failed read
 * instead leaves a blank property and a Failed result and state. When a customer report handler
 * has been supplied, creating the record also writes a report section that shows the usage before
 * the reset and zero after it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
	public class ResetLampUsageActivity : ModifyDataActivity, IReportActivity
	{
		#region Private fields
		private ICustomerReportFileHandler _customerReportFileHandler;
		/// <summary>
		/// Kept separately from the handler so CreateRecord can decide whether to write a report
		/// entry; it is true only when a non-null handler was set.
		/// </summary>
		private bool _needsCustomerReportEntry;
		#endregion

		#region ModifyDataActivity overrides
		public override string Name
		{
			get
			{
				// Name and PropertyName return the same localized title.
				return OsmanthusText.ResetLampUsageTitle;
			}
		}
		public override string PropertyName
		{
			get
			{
				return OsmanthusText.ResetLampUsageTitle;
			}
		}

		protected override string PropertyAddress
		{
			get
			{
				return OsmanthusConstants.LampUsagePropertyAddress;
			}
		}

		protected override string RecordKeyPropertyName
		{
			get
			{
				return "Osmanthus:LampUsagePropertyName";
			}
		}
		#endregion

		public ResetLampUsageActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
			: base(core, deviceCommunication, recordService)
		{
			// Tells the base class that this value is an integer.
			ValueIsInteger = true;
		}

		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			// Base initialization must finish before DeviceCommunication is used to read the
			// counter.
			await base.OnInitializeAsync(cancellationToken);

			try
			{
				// The default is fixed at "0", the value the reset writes, while the current value
				// is the device reading.
				string defaultValue = "0";
				// Unboxes the device reply as an int; a reply of another type throws, and the
				// catch below handles it like a failed read.
				int value = (int) await DeviceCommunication.GetProperty(cancellationToken, PropertyAddress);
				LampUsageProperty property = new LampUsageProperty(PropertyName, defaultValue, value.ToString());
				SingleStringProperty = new SingleStringProperty(property);
				Reset();
			}
			catch (Exception)
			{
				// Empty values still give the activity a property object, so SingleStringProperty
				// is assigned even when the device read fails.
				LampUsageProperty property = new LampUsageProperty(PropertyName, string.Empty, string.Empty);
				SingleStringProperty = new SingleStringProperty(property);
				Result = ExecutorResult.Failed;
				State = ModifyDataState.Failed;
			}
		}
		/// <summary>
		/// Resets the wrapped property and returns the activity to the main editing state;
		/// successful initialization calls it as its last step.
		/// </summary>
		public override void Reset()
		{
			SingleStringProperty.Reset();
			State = ModifyDataState.EditingMainContentRunning;
		}
		public void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler)
		{
			// Passing null turns off customer report entries for later records.
			_needsCustomerReportEntry = customerReportFileHandler != null;
			_customerReportFileHandler = customerReportFileHandler;
		}

		protected override void CreateRecord()
		{
			// The base record is written first; the report entry is added only afterwards and only
			// when a handler exists.
			base.CreateRecord();
            if(_needsCustomerReportEntry)
            {
				CreateCustomerReportEntry();
            }
		}

		private void CreateCustomerReportEntry()
		{
			// The section status comes from Result at the moment the record is created.
			Section resetLampUsageSection = new Section(BaseClasses.CustomerReportXmlGenerators.OsmanthusTest.ResetLampUsage.ToString(), "", Result.ToString());
			ICustomerReportItem setLampUsageDataTable = TableBuilder.createTable("ResetLampUsage", OsmanthusText.SetOrResetLampUsage, " ", OsmanthusText.BeforeSetLampUsage, OsmanthusText.AfterSetLampUsage);
			// The "before" cell is the current value read at initialization; the "after" cell is
			// the literal "0", not a value read back from the device.
			TableBuilder.addDataRowToTable(setLampUsageDataTable, "", "", OsmanthusText.LampUsage, SingleStringProperty.CurrentValue + " " + OsmanthusText.Hours, "0 " + OsmanthusText.Hours);
			resetLampUsageSection.addChild(ref setLampUsageDataTable);

			_customerReportFileHandler.AddDataToFile(resetLampUsageSection);
		}
	}
}
