using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DropLet.Adjustment.Sensitivity.ExternalServiceSensitivity
{
  /// <summary>
  /// Concrete implementation for the sensitivity using External Service Weight:
  /// view model activity on Droplet
  /// </summary>
  public class ExternalServiceSensitivityDropletAdjustmentActivityViewModel : ExternalSensitivityAdjustmentActivityViewModelBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ExternalServiceSensitivityDropletAdjustmentActivityViewModel" /> class.
    /// </summary>
    /// <param name="activity">The activity.</param>
    /// <param name="eventNotifier">The event notifier.</param>
		/// <param name="mediaManager">The media manager.</param>
		public ExternalServiceSensitivityDropletAdjustmentActivityViewModel(ExternalServiceSensitivityDropletAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
			: base(activity, eventNotifier, mediaManager)
    {
    }

    /// <summary>
    /// Gets the Instruction message to display to the user.
    /// </summary>  
    /// <remarks>
    /// We override the base since we want different instructions.
    /// Do not allow base to override if the Instruction has already been set by the activity while running.
    /// </remarks>
    public override Instruction Instruction
    {
      get
      {
				//* Activity Status is "Started" >> confirm the adjustment settings and click Start.
				//* Activity Status is "Preparing" >> "Switching to user mode..."
				//* Any other status >> the base instruction.
        switch (Activity.State)
        {
          case SensitivityAdjustmentState.Started:
            // Example: a conventional weight of 100 with unit grams reads "100 g"; the unit
            // abbreviation does not depend on locale.
            string weight = ConventionalWeight + " " + UnitMethods.LocaleInvariantAbbreviation(DisplayUnit);
            return new Instruction(string.Format(Text.ConfirmAdjSettingsInstructionPlace, weight), Text.ClickStartInstruction);

          // Preparing is entered once the mode switch to ExpertUser has finished.
          case SensitivityAdjustmentState.Preparing:
            return new Instruction(Text.SwitchingToUserModeInstruction);

				default:
					// Unlike the user variant, every other state, including Finished, defers
					// wholly to the base instruction.
					return base.Instruction;
        }
      }
    }
  }
}
