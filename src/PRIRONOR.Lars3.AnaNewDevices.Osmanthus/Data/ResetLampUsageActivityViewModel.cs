/*
 * View model for the lamp-usage reset screen. It shows the finish-to-reset instruction, hides the
 * reset button and blocks editing, so the user can only confirm writing the default value.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
    public class ResetLampUsageActivityViewModel : ModifyDataActivityViewModel
    {
        protected override string InstructionText => OsmanthusText.ClickFinishToResetActualLampUsageValue;

        public override bool ShowResetButton
        {
            get { return false; }
        }
        public override bool CanEdit
        {
            get { return false; }
        }

        public ResetLampUsageActivityViewModel(ResetLampUsageActivity activity)
            : base(activity)
        {
        }
    }
}
