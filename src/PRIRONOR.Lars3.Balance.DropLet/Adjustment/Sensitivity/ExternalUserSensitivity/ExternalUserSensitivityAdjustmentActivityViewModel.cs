using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Style.Controls;
using CommonText=PRIRONOR.Lars3.Properties.Text;

namespace PRIRONOR.Lars3.Balance.DropLet.Adjustment.Sensitivity.ExternalUserSensitivity
{
	/// <summary>
	/// Concrete implementation for the sensitivity using External User Weight:
	/// view model activity on Droplet
	/// </summary>
	public class ExternalUserSensitivityAdjustmentActivityViewModel : ExternalSensitivityAdjustmentActivityViewModelBase
	{
		/// <summary>
		/// Determines if the USE END-USER WEIGHT button is enabled at each state.
		/// <remarks>
		/// After Activity state has moved beyond Finished (ie, WrongModel) should disable going back to Weighing.
		/// </remarks>
		/// </summary>
		public override bool CanProceed()
		{
			// In Finished the proceed button stays enabled so the user can close the unavailable
			// feature.
			return Activity.State == SensitivityAdjustmentState.Finished 
			       || base.CanProceed();
		}

		/// <summary>
		/// Determines if the Reset button is enabled at each state.
		/// <remarks>
		/// After Activity state has moved beyond Finished (ie, WrongModel) should disable going back to Weighing.
		/// </remarks>
		/// </summary>
		public override bool CanReset()
		{
			// Reset is blocked in Finished because there is nothing to redo on an approved model.
			return base.CanReset()
			       && Activity.State != SensitivityAdjustmentState.Finished;
		}

		/// <summary>
		/// Gets the proceed label.
		/// </summary>
		/// <value>
		/// The proceed label.
		/// </value>
		public override string ProceedLabel
		{
			get
			{
				if (Activity.State == SensitivityAdjustmentState.Finished)
				{
					return CommonText.Finish;
				}
				else
				{
					return base.ProceedLabel;
				}
			}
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
				//* Otherwise the base instruction, if it has any text.
				//* Activity Status is "Preparing" >> "Switching to user mode..."
				//* Activity Status is "Finished" >> "This feature is not available for the Legal for trade balance"

				if (Activity.State == SensitivityAdjustmentState.Started)
				{
					// Example: a conventional weight of 200 with unit grams reads "200 g" in the
					// confirmation text; the abbreviation does not depend on locale.
					string weight = ConventionalWeight + " " + UnitMethods.LocaleInvariantAbbreviation(DisplayUnit);
					return new Instruction(string.Format(Text.ConfirmAdjSettingsInstructionPlace, weight), Text.ClickStartInstruction);
				}

				Instruction baseInstruction = base.Instruction;

				// A non-empty base instruction wins, so messages set while running are not
				// overwritten by the state texts below.
				if (baseInstruction.Text != string.Empty)
					{
					return baseInstruction;
					}

				switch (Activity.State)
				{
					case SensitivityAdjustmentState.Preparing:
						return new Instruction(Text.SwitchingToUserModeInstruction);
					case SensitivityAdjustmentState.Finished:
						return new Instruction(Text.NotAvailableForLft);
				}

				// An empty instruction is returned rather than null when no state matches.
				return new Instruction("");
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExternalUserSensitivityAdjustmentActivityViewModel"/> class.
		/// </summary>
		/// <param name="activity">The activity.</param>
		/// <param name="eventNotifier">The event notifier.</param>
		/// <param name="mediaManager">The media manager.</param>
		public ExternalUserSensitivityAdjustmentActivityViewModel(ExternalUserSensitivityAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
			: base(activity, eventNotifier, mediaManager)
		{
		}

        /// <summary>
        /// Proceed command requested by the UI.
        /// </summary>
        protected override void Proceed()
        {
            // In Finished, proceeding ends the activity through Finish instead of starting the
            // base weighing flow.
            if (Activity.State == SensitivityAdjustmentState.Finished)
				{
            Activity.Finish();
			   }
			   else
			   {
				base.Proceed();
            }
        }
	}
}
