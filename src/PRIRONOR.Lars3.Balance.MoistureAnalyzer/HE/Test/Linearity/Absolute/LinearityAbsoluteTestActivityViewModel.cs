/*
 * View model for the HE absolute linearity test that changes only the Acknowledge-state
 * instruction. In that state it shows EmptyWeighingPanAndCloseInstruction with the
 * confirm-with-next text. Other states use the base instruction.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Absolute;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Test.Linearity.Absolute
{
    public class LinearityAbsoluteTestActivityViewModel : LinearityAbsoluteBaseTestActivityViewModel
    {
        public LinearityAbsoluteTestActivityViewModel(LinearityAbsoluteTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager) : base(activity, eventNotifier, mediaManager)
        {
        }

        public override Instruction Instruction
        {
            get
            {
                // Errors take priority over the Acknowledge override, so an error instruction
                // still shows in that state.
                if (InstructionErrorState != null)
                {
                    return InstructionErrorState;
                }
                if(BaseClasses.Linearity.Test.LinearityTestState.Acknowledge == Activity.State)
                    return new Instruction(MoistureAnalyzerText.EmptyWeighingPanAndCloseInstruction, Text.ConfirmWithNextInstruction);
                return base.Instruction;
            }
        }
    }
}
