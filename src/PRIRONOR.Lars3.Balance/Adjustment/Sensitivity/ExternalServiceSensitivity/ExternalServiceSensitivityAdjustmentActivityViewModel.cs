/*
 * Picks the instruction shown for the external service sensitivity adjustment. The base view model
 * is asked first, and its instruction is returned unchanged when its text is non-empty. Otherwise
 * the activity's state decides: SwitchingMode shows the switching-to-service-mode text and every
 * other state shows an empty instruction. The constructor only forwards its arguments to the base.
 */
using System;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Style.Controls;
using Instruction = PRIRONOR.Lars3.Style.Controls.Instruction;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity
{
    public class ExternalServiceSensitivityAdjustmentActivityViewModel : ExternalSensitivityAdjustmentActivityViewModelBase
    {
        public override PRIRONOR.Lars3.Style.Controls.Instruction Instruction
        {
            get
            {
                Instruction instruction = base.Instruction;
                // Because a non-empty base text always wins, this override only fills in states
                // for which the base returns empty text.
                if (instruction.Text != String.Empty)
                    return instruction;
                switch (Activity.State)
                {
                    case SensitivityAdjustmentState.SwitchingMode:
                        return new Instruction(Text.SwitchingToServiceModeInstruction);                    
                    default:
                        return new Instruction("");
                }
            }
        }

        public ExternalServiceSensitivityAdjustmentActivityViewModel(ExternalServiceSensitivityAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager) : base(activity, eventNotifier, mediaManager)
        {
        }
    }
}
