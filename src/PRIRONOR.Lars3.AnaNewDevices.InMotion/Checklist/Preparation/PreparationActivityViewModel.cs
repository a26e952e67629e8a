/*
 * Supplies the on-screen instruction for a preparation step, switching to a warning when the
 * activity reports missing user rights.
 */
using System;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Preparation
{
    public class PreparationActivityViewModel : ChecklistActivityViewModel
	{

		#region PreparationActivityViewModel


		private readonly PreparationActivity _activity;

		public PreparationActivityViewModel(PreparationActivity activity)
			: base(activity)
		{
			if (activity == null)
			{
				throw new ArgumentNullException("activity");
			}
			_activity = activity;
		}

		public override Instruction Instruction
		{
			get
			{
				// Started, ReadyToFinish and Finished get an instruction; any other state, for
				// example AwaitingStart, throws ArgumentOutOfRangeException.
				switch(_activity.State)
				{
					case ChecklistActivityState.Started:
					case ChecklistActivityState.ReadyToFinish:
					case ChecklistActivityState.Finished:
						if(!_activity.HasNoUserRights)
						{
						    return new Instruction(Text.PreparationInstruction);
						}
						else
						{
						    return new Instruction(Text.ReportUserRightsError, InstructionCharacter.Warning);
						}
				}
				throw new ArgumentOutOfRangeException();
			}
		}

		#endregion
	}
}
