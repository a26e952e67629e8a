/*
 * View model for setting the UV lamp usage. It shows the new-value instruction it shares with the
 * VIS screen and hides the reset button.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
    public class SetUvLampUsageActivityViewModel : ModifyDataActivityViewModel
    {
        protected override string InstructionText => OsmanthusText.SetNewLampUsageValue;

        public override bool ShowResetButton
        {
            get { return false; }
        }

        public SetUvLampUsageActivityViewModel(SetUvLampUsageActivity activity)
            : base(activity)
        {
        }
    }
}
