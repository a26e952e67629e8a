/*
 * Adapts the external user sensitivity adjustment view model so that an activity in LftDevice
 * offers only a finish action. In that state proceeding is always allowed, reset is refused, the
 * proceed label reads Finish, and Proceed calls Activity.Finish instead of the base step. Outside
 * LftDevice each member defers to the base. The instruction also follows the base first and falls
 * back to a state-specific text only when the base text is empty.
 */
using System;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Style.Controls;
using Instruction = PRIRONOR.Lars3.Style.Controls.Instruction;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity
{
    public class ExternalUserSensitivityAdjustmentActivityViewModel : ExternalSensitivityAdjustmentActivityViewModelBase
    {
        public override bool CanProceed()
        {
            // LftDevice bypasses the base checks entirely, so the Finish action stays enabled
            // whatever the base would decide.
            if (Activity.State == SensitivityAdjustmentState.LftDevice)
                return true;
            return base.CanProceed();
        }

        public override bool CanReset()
        {
            // Both conditions must hold, so a reset is refused in LftDevice even when the base
            // allows it.
            return base.CanReset() && (Activity.State != SensitivityAdjustmentState.LftDevice);
        }

        public override string ProceedLabel
        {
            get
            {
                if (Activity.State == SensitivityAdjustmentState.LftDevice)
                    return PRIRONOR.Lars3.Properties.Text.Finish;

                return base.ProceedLabel;
            }
        }

        public override PRIRONOR.Lars3.Style.Controls.Instruction Instruction
        {
            get
            {
                Instruction instruction = base.Instruction;
                // A non-empty base instruction is preferred even in LftDevice, so
                // NotAvailableForLft appears only when the base has no text.
                if (instruction.Text != String.Empty)
                    return instruction;
                switch (Activity.State)
                {
                    case SensitivityAdjustmentState.SwitchingMode:
                        return new Instruction(Text.SwitchingToUserModeInstruction);                    
                    case SensitivityAdjustmentState.LftDevice:
                        return new Instruction(Text.NotAvailableForLft);
                    default:
                        return new Instruction("");
                }
            }            
        }

        public ExternalUserSensitivityAdjustmentActivityViewModel(ExternalUserSensitivityAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager) : base(activity, eventNotifier, mediaManager)
        {
        }

        protected override void Proceed()
        {
            // In LftDevice, proceeding ends the activity through its Finish override, which
            // completes it with a Canceled result instead of running the base proceed step.
            if (Activity.State == SensitivityAdjustmentState.LftDevice)
            {
                Activity.Finish();
                return;
            }
            base.Proceed();
        }
    }
}
