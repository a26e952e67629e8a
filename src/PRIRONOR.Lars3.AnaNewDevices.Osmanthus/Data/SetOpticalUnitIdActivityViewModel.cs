/*
 * View model for the optical unit ID screen. It supplies the ID instruction text and hides the
 * reset button, and it keeps the base editing behaviour unchanged.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
    public class SetOpticalUnitIdActivityViewModel : ModifyDataActivityViewModel
    {
        protected override string InstructionText => OsmanthusText.OpticalUnitIdNumberInstruction;

        public override bool ShowResetButton
        {
            get { return false; }
        }

        public SetOpticalUnitIdActivityViewModel(SetOpticalUnitIdActivity activity)
            : base(activity)
        {
        }
    }
}
