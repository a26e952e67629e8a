using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModelType;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
	/// <summary>
	/// Step that loads the model type into the instrument: the model of the device's DSM record is
	/// proposed, the model type the instrument holds is shown beside it.
	/// </summary>
	public class LoadModelTypeActivity : LoadModelTypeBaseActivity
	{
		public override string Name => OsmanthusText.LoadModelTypeTitle;

		public override string PropertyName => OsmanthusText.ModelType;

		protected override string PropertyAddress => OsmanthusConstants.ModelTypePropertyAddress;

		protected override string RecordKeyPropertyName => "Osmanthus:ModelType";

		public LoadModelTypeActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
			: base(core, deviceCommunication, recordService)
		{
		}

		/// <summary>
		/// A model name the DSM record does not map to a model proposes none; a failed read or a
		/// reply that is not text fails the step.
		/// </summary>
		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			await base.OnInitializeAsync(cancellationToken);

			try
			{
				var defaultModel = OsmanthusConstants.OsmanthusModelType.FirstOrDefault(x => x.Value == Core.Context.DsmDevice.ModelName).Key;
				var currentValue = (string)await DeviceCommunication.GetProperty(cancellationToken, PropertyAddress);
				SingleStringProperty = new SingleModelTypeProperty(new ModelTypeProperty(PropertyName, defaultModel, currentValue));
				Reset();
			}
			catch (Exception)
			{
				SingleStringProperty = new SingleModelTypeProperty(new ModelTypeProperty(PropertyName, UvVisModelList.None, string.Empty));
				Result = ExecutorResult.Failed;
				State = ModifyDataState.Failed;
			}
		}

		/// <summary>
		/// The proposed model is entered through NewValue, so that it is held as the instrument
		/// names it ("EasyVIS", not the enum name "EasyVis").
		/// </summary>
		public override void Reset()
		{
			SingleStringProperty.Reset();
			SingleStringProperty.Property.NewValue = SingleStringProperty.Property.DefaultValue;
			State = ModifyDataState.EditingMainContentRunning;
		}
	}
}
