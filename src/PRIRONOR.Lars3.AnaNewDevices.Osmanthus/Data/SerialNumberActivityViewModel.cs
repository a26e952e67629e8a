/*
 * View model for the serial-number screen. It supplies the serial number instruction and hides the
 * reset button, and it leaves editing to the base class defaults.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
    public class SerialNumberActivityViewModel : ModifyDataActivityViewModel
    {
        protected override string InstructionText => OsmanthusText.SerialNumberInstruction;

        public override bool ShowResetButton
        {
            get { return false; }
        }

        public SerialNumberActivityViewModel(SerialNumberActivity activity)
            : base(activity)
        {
        }
    }
}
