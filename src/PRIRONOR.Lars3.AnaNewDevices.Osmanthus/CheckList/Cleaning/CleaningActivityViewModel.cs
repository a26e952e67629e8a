using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.Cleaning
{
	/// <summary>
	/// Gives the cleaning instruction for each activity state and refreshes it on state changes.
	/// </summary>
	public class CleaningActivityViewModel : ChecklistActivityViewModel
	{
		private readonly CleaningActivity _activity;

		public override Instruction Instruction
		{
			get
			{
				switch (_activity.State)
				{
					case ChecklistActivityState.Started:
					case ChecklistActivityState.ReadyToFinish:
					case ChecklistActivityState.Finishing:
						return new Instruction($"{CommonBaseClassesText.PerformTheStepsBelow}", $"{CommonBaseClassesText.AfterCompletionPressFinish}");

					case ChecklistActivityState.Finished:
						return new Instruction("", $"{Text.PleaseWait}");

					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public CleaningActivityViewModel(CleaningActivity activity)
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
