using System;
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Text = PRIRONOR.Lars3.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.Executor
{
	/// <summary>
	/// View model of an <see cref="ExecutorBaseActivity"/>: the instruction and the proceed button
	/// follow the executor state.
	/// </summary>
	public class ExecutorBaseActivityViewModel : ObservableObject, IViewModel
	{
		private readonly ExecutorBaseActivity _activity;

		public ExecutorBaseActivityViewModel(ExecutorBaseActivity activity, ICore core)
		{
			if (activity == null)
			{
				throw new ArgumentNullException(nameof(activity));
			}
			_activity = activity;
			_activity.PropertyChanged += _activity_PropertyChanged;
			ProceedCommand = new DelegateCommand(Proceed, CanProceed);
		}

		public string Name => _activity.Name;

		public ExecutorBaseActivity Activity => _activity;

		public OsmanthusExecutorState OsmanthusExecutorState => _activity.OsmanthusExecutorState;

		public DelegateCommand ProceedCommand { get; }

		public virtual Instruction Instruction
		{
			get
			{
				switch (_activity.OsmanthusExecutorState)
				{
					case OsmanthusExecutorState.PrepareMethodState:
						return new Instruction(OsmanthusText.ClickStartToRunTheMethod);
					case OsmanthusExecutorState.MethodFinishedState:
						return new Instruction(OsmanthusText.MethodFinished, OsmanthusText.ClickFinishToSaveTheResults);
					case OsmanthusExecutorState.MethodCancelledState:
						return new Instruction(OsmanthusText.MethodCancelled, InstructionCharacter.ExclamationPoint);
					case OsmanthusExecutorState.ErrorState:
					case OsmanthusExecutorState.StartMethodErrorState:
					case OsmanthusExecutorState.ExecuteMethodErrorState:
					case OsmanthusExecutorState.ReadingResultError:
						return new Instruction(_activity.ErrorMessageFromDevice, InstructionCharacter.Error);
					case OsmanthusExecutorState.FinishedState:
						return new Instruction("");
					default:
						return new Instruction(Text.PleaseWait);
				}
			}
		}

		public virtual string ProceedLabel
		{
			get
			{
				switch (_activity.OsmanthusExecutorState)
				{
					case OsmanthusExecutorState.PrepareMethodState:
						return Text.Start;
					case OsmanthusExecutorState.MethodFinishedState:
						return Text.Finish;
					default:
						return Text.Close;
				}
			}
		}

		/// <summary>
		/// Proceed is offered while the step waits for the user: before the start, after the method
		/// and after an error.
		/// </summary>
		protected bool CanProceed()
		{
			switch (_activity.OsmanthusExecutorState)
			{
				case OsmanthusExecutorState.PrepareMethodState:
				case OsmanthusExecutorState.MethodFinishedState:
				case OsmanthusExecutorState.MethodCancelledState:
				case OsmanthusExecutorState.ErrorState:
				case OsmanthusExecutorState.StartMethodErrorState:
				case OsmanthusExecutorState.ExecuteMethodErrorState:
				case OsmanthusExecutorState.ReadingResultError:
					return true;
				default:
					return false;
			}
		}

		private async void Proceed()
		{
			try
			{
				await _activity.Proceed();
			}
			catch (Exception)
			{
			}
		}

		protected virtual void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ExecutorBaseActivity.OsmanthusExecutorState))
			{
				RaisePropertyChanged(nameof(OsmanthusExecutorState));
				RaisePropertyChanged(nameof(Instruction));
				RaisePropertyChanged(nameof(ProceedLabel));
				ProceedCommand.RaiseCanExecuteChanged();
			}
		}
	}
}
