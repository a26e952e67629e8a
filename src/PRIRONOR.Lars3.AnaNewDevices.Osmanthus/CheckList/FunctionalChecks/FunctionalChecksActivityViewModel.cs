/*
 * Gives the functional checks screen its instruction based on the activity's State, and keeps the
 * view current by subscribing to the activity's PropertyChanged in the constructor. Each State
 * change re-raises Instruction and asks the Proceed command to re-evaluate. The Started,
 * ReadyToFinish and Finishing states show the perform-steps text and the finish hint. Finished
 * shows please-wait, and any other state throws ArgumentOutOfRangeException when Instruction is
 * read.
 */
using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.FunctionalChecks
{
	public class FunctionalChecksActivityViewModel : ChecklistActivityViewModel
	{
		private readonly FunctionalChecksActivity _activity;

		public override Instruction Instruction
		{
			get
			{
				switch (_activity.State)
				{
					case ChecklistActivityState.Started:
					case ChecklistActivityState.ReadyToFinish:
					case ChecklistActivityState.Finishing:
						return new Instruction($"{ CommonBaseClassesText.PerformTheStepsBelow}", $"{CommonBaseClassesText.AfterCompletionPressFinish}");

					case ChecklistActivityState.Finished:
						return new Instruction("", $"{ Text.PleaseWait}");

					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}
		public FunctionalChecksActivityViewModel(FunctionalChecksActivity activity)
			: base(activity)
		{
			_activity = activity;
			_activity.PropertyChanged += _activity_PropertyChanged;
		}

		private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "State")
			{
				RaisePropertyChanged("Instruction");
				ProceedCommand.RaiseCanExecuteChanged();
			}
		}
	}
}
