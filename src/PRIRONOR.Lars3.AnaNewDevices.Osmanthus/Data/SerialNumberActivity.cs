/*
 * Activity for loading a serial number into the device. Initialization reads the stored serial
 * number from the device and uses the serial number from the core context's device as the default.
 * Both values go into a SerialNumberProperty that applies the ten-character format rules. Any
 * exception during the read leaves an empty property and marks both Result and State as Failed.
 * Reset returns the activity to the main editing state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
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
	public class SerialNumberActivity : ModifyDataActivity
	{

		#region ModifyDataActivity overrides
		public override string Name
		{
			get
			{
				return OsmanthusText.LoadSerialNumberTitle;
			}
		}
		public override string PropertyName
		{
			get
			{
				return OsmanthusText.SerialNumber;
			}
		}

		protected override string PropertyAddress
		{
			get
			{
				return OsmanthusConstants.SerialNumberPropertyAddress;
			}
		}

		protected override string RecordKeyPropertyName
		{
			get
			{
				return "Activities:SerialNumber";
			}
		}
		#endregion

		public SerialNumberActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
			: base(core, deviceCommunication, recordService)
		{
		}

		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			await base.OnInitializeAsync(cancellationToken);

			try
			{
				// The default comes from the context device's serial number, not from the device
				// reply, so the two can differ.
				string defaultValue = Core.Context.DsmDevice.SerialNumber;
				// The reply is cast to string; a reply of another type throws and takes the
				// failure path.
				string value = (string)await DeviceCommunication.GetProperty(cancellationToken, PropertyAddress);
				SerialNumberProperty property = new SerialNumberProperty(PropertyName, defaultValue, value);
				SingleStringProperty = new SingleStringProperty(property);
				Reset();
			}
			catch (Exception)
			{
				SerialNumberProperty property = new SerialNumberProperty(PropertyName, string.Empty, string.Empty);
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
