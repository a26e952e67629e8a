/*
 * Activity for setting the optical unit ID on the device. Initialization reads the current ID from
 * the device and uses it as both the default and the current value of an OpticalUnitIdProperty,
 * which enforces the ten-character format. Any exception during the read leaves an empty property
 * and sets Result and State to Failed. Reset puts the activity back into the main editing state.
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
	public class SetOpticalUnitIdActivity : ModifyDataActivity
	{

		#region ModifyDataActivity overrides
		public override string Name
		{
			get
			{
				return OsmanthusText.SetOpticalUnitIdTitle;
			}
		}
		public override string PropertyName
		{
			get
			{
				return OsmanthusText.OpticalUnitId;
			}
		}

		protected override string PropertyAddress
		{
			get
			{
				return OsmanthusConstants.OpticalUnitIdPropertyAddress;
			}
		}

		protected override string RecordKeyPropertyName
		{
			get
			{
				return "Osmanthus:OpticalUnitId";
			}
		}
		#endregion

		public SetOpticalUnitIdActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
			: base(core, deviceCommunication, recordService)
		{
		}

		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			await base.OnInitializeAsync(cancellationToken);

			try
			{
				// The reply is cast to string; a reply of another type throws and takes the
				// failure path.
				string value = (string)await DeviceCommunication.GetProperty(cancellationToken, PropertyAddress);
				// Using the device value as the default means resetting the field restores the ID
				// that was read.
				OpticalUnitIdProperty property = new OpticalUnitIdProperty(PropertyName, value, value);
				SingleStringProperty = new SingleStringProperty(property);
				Reset();
			}
			catch (Exception)
			{
				OpticalUnitIdProperty property = new OpticalUnitIdProperty(PropertyName, string.Empty, string.Empty);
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
