using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;


namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalService
{
    /// <summary>The ViewModel that shows an instruction once the balance has entered service mode.</summary>
    /// <inheritdoc />
    public abstract class ExternalServiceSensitivityBaseAdjustmentActivityViewModel : ExternalSensitivityAdjustmentActivityViewModelBase
    {
        /// <summary>The tolerance of the settings, shown in the display unit.</summary>
        public string Tolerance => ((ExternalSensitivityAdjustmentActivityBase)Activity).Settings.Tolerance?.ToString(DisplayUnit, false);

        /// <summary>Gets the instruction to show in the header of the view.</summary>
        /// <value>The instruction.</value>
        /// <inheritdoc />
        [UsedImplicitly]
        public override Instruction Instruction
        {
            // An instruction from the base class takes priority; the service mode text is shown
            // only when the base has none.
            get
            {
                var currentState = base.Instruction;
                if (currentState.Text != string.Empty)
                {
                    return currentState;
                }
                // In any state other than HasEnteredMode with no base instruction, an empty
                // instruction is returned, so the header shows nothing.
                if (Activity.State == SensitivityAdjustmentState.HasEnteredMode)
                {
                    return new Instruction(Text.SwitchingToServiceModeInstruction);
                }
                return new Instruction(string.Empty);
            }
        }
        /// <summary>Instantiates a new instance of the <see cref="ExternalServiceSensitivityBaseAdjustmentActivityViewModel"/> class.</summary>
        /// <param name="activity">Initialization parameter. The activity.</param>
        /// <param name="eventNotifier">Initialization parameter. The event notifier.</param>
        /// <param name="mediaManager">Initialization parameter. The media Manager.</param>
        /// <inheritdoc />
        public ExternalServiceSensitivityBaseAdjustmentActivityViewModel(ExternalServiceSensitivityBaseAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager) : base(activity, eventNotifier, mediaManager)
        {
		}
    }
}
