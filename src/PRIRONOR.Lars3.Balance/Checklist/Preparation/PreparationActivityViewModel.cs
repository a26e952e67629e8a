/*
 * Shows the preparation instruction for the preparation activity. Started and Finished show the
 * same text, and any other state throws.
 */
using System;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.Balance.Checklist.Preparation
{
	public class PreparationActivityViewModel : ChecklistActivityViewModel
	{
		public PreparationActivityViewModel(PreparationActivity activity) : base(activity)
		{
			if (activity == null)
				throw new ArgumentNullException(nameof(activity));

			_activity = activity;
		}

		private readonly PreparationActivity _activity;

		public override Instruction Instruction
		{
			get
			{
				// Both supported states map to the same instruction. Reading it in any other state
				// throws ArgumentOutOfRangeException.
				switch (_activity.State)
				{
					case ChecklistActivityState.Started:
						return new Instruction(Text.PreparationInstruction);
					case ChecklistActivityState.Finished:
						return new Instruction(Text.PreparationInstruction);
						return new Instruction(Text.PreparationInstruction);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

	}
}
