/*
 * Gives the visual checks screen its instruction based on the activity's State, and keeps the view
 * in step by listening to the activity's PropertyChanged from construction on. The Started,
 * ReadyToFinish and Finishing states show the unplug text and the perform-steps text on two lines,
 * with the finish hint below them. Finished shows only please-wait.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using System;
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.VisualChecks
{
	public class VisualChecksActivityViewModel : ChecklistActivityViewModel
	{
		private readonly VisualChecksActivity _activity;

		public override Instruction Instruction
		{
			get
			{
				switch (_activity.State)
				{
					case ChecklistActivityState.Started:
					case ChecklistActivityState.ReadyToFinish:
					case ChecklistActivityState.Finishing:
						return new Instruction($"{CommonBaseClassesText.UnplugTheInstrument  }\n{ CommonBaseClassesText.PerformTheStepsBelow}", $"{CommonBaseClassesText.AfterCompletionPressFinish}");

					case ChecklistActivityState.Finished:
						return new Instruction("", $"{ Text.PleaseWait}");

					default:
						// Any state other than Started, ReadyToFinish, Finishing or Finished throws when
						// the instruction is read.
						throw new ArgumentOutOfRangeException();
				}
			}
		}
		public VisualChecksActivityViewModel(VisualChecksActivity activity)
			: base(activity)
		{
			_activity = activity;
			_activity.PropertyChanged += _activity_PropertyChanged;
		}

		private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only State changes matter here: Instruction is re-raised so the bound text
			// refreshes, and the Proceed command re-checks whether it can run.
			if (e.PropertyName == "State")
			{
				RaisePropertyChanged("Instruction");
				ProceedCommand.RaiseCanExecuteChanged();
			}
		}
	}
}
