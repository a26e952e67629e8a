/*
 * Supplies the display values for the external user sensitivity adjustment activity. It shows the
 * settings' tolerance in the display unit, and it extends the base instruction so that the
 * mode-switching state has its own text. The view model reads the activity's state and settings
 * and holds no state of its own.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser
{
    public abstract class ExternalUserSensitivityAdjustmentBaseActivityViewModel : ExternalSensitivityAdjustmentActivityViewModelBase
    {
        /// <summary>The tolerance of the settings, shown in the display unit.</summary>
        public string Tolerance => ((ExternalSensitivityAdjustmentActivityBase)Activity).Settings.Tolerance?.ToString(DisplayUnit, false);

        /// <summary>
        /// A non-empty base instruction always wins.
        /// </summary>
        public override Instruction Instruction 
        {
            get
            {
                var baseInstruction = base.Instruction;

                if (baseInstruction.Text != string.Empty)
                {
                    return baseInstruction;
                }

                // Only SwitchingToUserMode gets a text of its own here.
                switch (Activity.State)
                {
                    case SensitivityAdjustmentState.SwitchingToUserMode:
                        return new Instruction(Text.SwitchingToUserModeInstruction);
                }

                // Any other state gives an instruction with empty text.
                return new Instruction("");
            }
        }

        public ExternalUserSensitivityAdjustmentBaseActivityViewModel(
            ExternalUserSensitivityAdjustmentBaseActivity activity, IEventNotifier eventNotifier,
            IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }
    }
}
