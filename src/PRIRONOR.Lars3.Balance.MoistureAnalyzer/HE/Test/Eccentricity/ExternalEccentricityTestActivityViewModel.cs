/*
 * View model for the HE external eccentricity test that overrides only the instruction shown. In
 * the Acknowledge state it shows the moisture analyzer's EmptyWeighingPanAndCloseInstruction text
 * with the confirm-with-next text. In every other state it defers to the base.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Test.Eccentricity
{
    public class ExternalEccentricityTestActivityViewModel : EccentricityBaseTestActivityViewModel
    {
        public ExternalEccentricityTestActivityViewModel(ExternalEccentricityTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }

        public override Instruction Instruction
        {
            get
            {
                // An error instruction takes priority over every state, including Acknowledge.
                if (InstructionErrorState != null)
                {
                    return InstructionErrorState;
                }
                if (EccentricityState.Acknowledge == Activity.State)
                    return new Instruction(MoistureAnalyzerText.EmptyWeighingPanAndCloseInstruction, Text.ConfirmWithNextInstruction);
                return  base.Instruction;
            }
        }
    }
}
