/*
 * Abstract view model base for serial number activities. Its two constructors forward to
 * ModifyDataActivityViewModel, one with a media manager and one without. It supplies the localized
 * serial number instruction text and hides the reset button.
 */
using System.Diagnostics.CodeAnalysis;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.SerialNumber
{
    [ExcludeFromCodeCoverage]
    public abstract class SerialNumberBaseActivityViewModel : ModifyDataActivityViewModel
    {
        public SerialNumberBaseActivityViewModel(SerialNumberBaseActivity activity)
            : base(activity)
        {
        }

        public SerialNumberBaseActivityViewModel(SerialNumberBaseActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }

        protected override string InstructionText => AquariusText.SerialNumberInstruction;

        public override bool ShowResetButton => false;
    }
}
