/*
 * Exposes the internal service adjustment activity to the view. It mirrors the activity's weight
 * count and derives two visibility flags and the instruction text from the activity State.
 * Whenever State changes, it re-raises change notifications for those derived properties.
 */
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.InternalService;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Report;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.InternalService
{
	public class InternalServiceSensitivityAdjustmentActivityViewModel : SensitivityAdjustmentActivityViewModelBase
	{
		public int NumberOfInternalWeights
		{
			get { return ((InternalServiceSensitivityAdjustmentActivity)Activity).NumberOfInternalWeights; }
		}

		/// <summary>
		/// True only in the Adjusting, Error, WaitingForUser, WaitingForResult and
		/// RestoringBalanceMode states, and only when exactly one built-in weight exists.
		/// InternalWeightVisible2 uses the same states but needs two weights, so a count of 0 or 3
		/// shows neither.
		/// </summary>
		public bool InternalWeightVisible
		{
			get
			{
				return
					(Activity.State == SensitivityAdjustmentState.Adjusting ||
					Activity.State == SensitivityAdjustmentState.Error ||
					Activity.State == SensitivityAdjustmentState.WaitingForUser ||
					Activity.State == SensitivityAdjustmentState.WaitingForResult ||
					Activity.State == SensitivityAdjustmentState.RestoringBalanceMode) &&
					 NumberOfInternalWeights == 1;
			}
		}

		public bool InternalWeightVisible2
		{
			get
			{
				return
					(Activity.State == SensitivityAdjustmentState.Adjusting ||
					Activity.State == SensitivityAdjustmentState.Error ||
					Activity.State == SensitivityAdjustmentState.WaitingForUser ||
					Activity.State == SensitivityAdjustmentState.WaitingForResult ||
					Activity.State == SensitivityAdjustmentState.RestoringBalanceMode) &&
					 NumberOfInternalWeights == 2;
			}
		}
		/// <summary>
		/// Cancelling is allowed in every state except Cancelling itself.
		/// </summary>
		public bool CanCancel()
		{
			return (Activity.State != SensitivityAdjustmentState.Cancelling);
		}
		public override Instruction Instruction
		{
			get
			{
				var instruction = base.Instruction;
				if (instruction.Text != string.Empty)
				{
					return instruction;
				}

				// Reached only when the base instruction is empty. SwitchingIn and Proceeding get
				// their own text, and every other state gets an empty instruction.
				switch (Activity.State)
				{
					case SensitivityAdjustmentState.SwitchingIn:
						return new Instruction(Text.SwitchingToServiceModeInstruction);
					case SensitivityAdjustmentState.Proceeding:
						return new Instruction(Text.AdjustmentProceeding);
					default:
						return new Instruction("");
				}
			}
		}
		public InternalServiceSensitivityAdjustmentActivityViewModel(InternalServiceSensitivityAdjustmentActivity activity, IEventNotifier eventNotifier)
			: base(activity, eventNotifier)
		{
		}

		protected override void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base._activity_PropertyChanged(sender, e);

			// The visibility flags are computed from State, so bindings refresh only because the
			// flags are re-raised here, along with Result.
			if (e.PropertyName == "State")
			{
				RaisePropertyChanged("InternalWeightVisible");
				RaisePropertyChanged("InternalWeightVisible2");
				RaisePropertyChanged("Result");
			}
		}
	}
}
