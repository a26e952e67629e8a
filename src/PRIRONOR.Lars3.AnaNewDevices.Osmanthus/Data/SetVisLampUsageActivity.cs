/*
 * Activity for setting the VIS lamp usage, counted in hours. It reads the integer counter from the
 * shared lamp-usage address and uses the reading as both the default and the current value of a
 * LampUsageProperty. It differs from the UV activity only in its property type and unit label. Any
 * exception during the read leaves an empty property and sets Result and State to Failed.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Record;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
	public class SetVisLampUsageActivity : ModifyDataActivity
	{

		#region ModifyDataActivity overrides
		public override string Name
		{
			get
			{
				return OsmanthusText.SetLampUsageTitle;
			}
		}
		public override string PropertyName
		{
			get
			{
				// Adds the hours unit label to the shown property name.
				return OsmanthusText.LampUsage + " " + OsmanthusText.UnitHoursWithBrakets;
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

		public SetVisLampUsageActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
			: base(core, deviceCommunication, recordService)
		{
			// Tells the base class that this value is an integer.
			ValueIsInteger = true;
		}

		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			await base.OnInitializeAsync(cancellationToken);

			try
			{
				// Unboxes the device reply as an int; a reply of another type throws and takes the
				// failure path.
				int value = (int)await DeviceCommunication.GetProperty(cancellationToken, PropertyAddress);
				string defaultValue = value.ToString();
				LampUsageProperty property = new LampUsageProperty(PropertyName, defaultValue, value.ToString());
				SingleStringProperty = new SingleStringProperty(property);
				Reset();
			}
			catch (Exception)
			{
				LampUsageProperty property = new LampUsageProperty(PropertyName, string.Empty, string.Empty);
				SingleStringProperty = new SingleStringProperty(property);
				Result = ExecutorResult.Failed;
				State = ModifyDataState.Failed;
			}
		}
		/// <summary>
		/// Resets the wrapped property and re-enters the editing state; successful initialization
		/// calls it last.
		/// </summary>
		public override void Reset()
		{
			SingleStringProperty.Reset();
			State = ModifyDataState.EditingMainContentRunning;
		}


	}
}
