using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.CreateRecord;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using Text = PRIRONOR.Lars3.Properties.Text;

namespace PRIRONOR.Lars3.Balance.DropLet.CreateSmartCheckReport
{
	/// <summary>
	/// The view model for the customer report activity view.
	/// </summary>
	public class CreateSmartCheckReportActivityViewModel : CreateRecordBaseActivityViewModel
	{
		/// <summary>
		/// Kept typed as the SmartCheck activity so its State can be read without casting the base
		/// reference.
		/// </summary>
		private readonly CreateSmartCheckReportActivity _activity;

		/// <inheritdoc />
		public override Instruction Instruction
		{
			get
			{
				// When the device is not registered the user sees an information message instead
				// of the base creation prompt.
				if (_activity.State == CreateRecordState.UserHasNoRights)
				{
					return new Instruction(WorkflowBaseText.DeviceNotinDSMReportNotPossible, InstructionCharacter.Information);
				}
				return base.Instruction;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateSmartCheckReportActivityViewModel"/> class.
		/// </summary>
		/// <param name="activity">The activity.</param>
		public CreateSmartCheckReportActivityViewModel(CreateSmartCheckReportActivity activity)
			: base(activity)
		{
			// The same activity is passed to the base and kept here, so both read one state.
			_activity = activity;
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
				// The proceed button reads Finish because proceeding only completes the activity
				// in this state.
				if (_activity.State == CreateRecordState.UserHasNoRights)
				{
					return Text.Finish;
				}
				return base.ProceedLabel;
			}
		}
	}
}
