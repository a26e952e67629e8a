/*
 * View model for the model-type loading activity; it reuses the shared base behaviour and only
 * supplies this device's instruction text for the screen.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModelType;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
	public class LoadModelTypeActivityViewModel : LoadModelTypeBaseActivityViewModel
	{
		protected override string InstructionText => OsmanthusText.SelectModelTypeInstruction;

		public LoadModelTypeActivityViewModel(LoadModelTypeActivity activity)
			: base(activity)
		{
		}
	}
}
