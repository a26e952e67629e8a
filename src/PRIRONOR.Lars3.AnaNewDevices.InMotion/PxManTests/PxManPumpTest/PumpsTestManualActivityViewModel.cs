/*
 * Puts a manual pump-test activity on screen: it shows the activity's pump-test state, results and
 * errors, and builds an instruction from the current state. Three speed text fields are tied to
 * the activity's unsigned integer values through a string-to-number and a number-to-string
 * converter. Every command, and proceeding, is allowed only while the activity is ready or its
 * last pump test failed; the start commands also need their speed field to be free of errors. Any
 * property change on the activity, and any change in validation errors, makes the view re-read its
 * bound values and re-query every command.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManPumpTest
{
	using System;
	using System.ComponentModel;
	using System.Collections.ObjectModel;
	using System.Globalization;
	using PRIRONOR.Lars3.Activity.Checklist;
	using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
	using PRIRONOR.Lars3.Style.Controls;
	using Prism.Commands;

	/// <summary>
	/// PumpManual ViewModel.
	/// </summary>
 	public class PumpsTestManualActivityViewModel : ChecklistActivityViewModel
	{
		private readonly PumpsTestManualActivity _activity;

		/// <summary>
		/// Test command for ResetMechanicsAsyncCommand.
		/// </summary>
		public DelegateCommand ResetMechanicsAsyncCommand { get; }

		/// <summary>
		/// Test command for StartFillPumpTestAsyncCommand.
		/// </summary>
		public DelegateCommand StartFillPumpTestAsyncCommand { get; }

		/// <summary>
		/// Test command for StartRinsePumpTestAsyncCommand.
		/// </summary>
		public DelegateCommand StartRinsePumpTestAsyncCommand { get; }

		/// <summary>
		/// Test command for StartDryPumpTestAsyncCommand.
		/// </summary>
		public DelegateCommand StartDryPumpTestAsyncCommand { get; }

		/// <summary>
		/// Test command for StopFillPumpTestAsyncCommand.
		/// </summary>
		public DelegateCommand StopFillPumpTestAsyncCommand { get; }

		/// <summary>
		/// Test command for StopRinsePumpTestAsyncCommand.
		/// </summary>
		public DelegateCommand StopRinsePumpTestAsyncCommand { get; }

		/// <summary>
		/// Test command for StopDryPumpTestAsyncCommand.
		/// </summary> 
		public DelegateCommand StopDryPumpTestAsyncCommand { get; }

		/// <summary>
		/// Gets act pump state.
		/// </summary>
		public PumpsTestState ActPumpsTestState => _activity.ActPumpsTestState;

		/// <summary>
		/// Gets results list.
		/// </summary>
		public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;

		/// <summary>
		/// Gets error list.
		/// </summary>
		public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

		/// <summary>
		/// Used only for the failed-test instruction, which shows the text the device reported.
		/// </summary>
		private string DeviceMessage => _activity.DeviceMessage;

		/// <summary>
		/// Gets or sets fill pump speed.
		/// </summary>
		public string FillPumpSpeed
		{
			// Stored through the base class; the constructor registers this name against the
			// activity, so values pass through IntFromString and ToString.
			get => GetProperty<string>();
			set => SetProperty(value);
		}

		/// <summary>
		/// Gets or sets rinse pump speed.
		/// </summary>
		public string RinsePumpSpeed
		{
			get => GetProperty<string>();
			set => SetProperty(value);
		}

		/// <summary>
		/// Gets or sets dry pump speed.
		/// </summary>
		public string DryPumpSpeed
		{
			get => GetProperty<string>();
			set => SetProperty(value);
		}

		/// <summary>
		/// Gets Instruction text.
		/// </summary>
		public override Instruction Instruction
		{
			get
			{
				// The pump-test state is checked first, and the checklist state is looked at only
				// when none of the three special states applies.
				switch (ActPumpsTestState)
				{
					case PumpsTestState.ResetMechanicsState:
						return new Instruction($"{InMotionText.ResetMechanics}", $"{InMotionText.PleaseWait}");
					case PumpsTestState.PumpTestFailedState:
						// The device message is put after a carriage return and wrapped in double
						// quotes, so a message X is shown as the header, a new line, then "X".
						return new Instruction($"{InMotionText.MessageFromDevice}" + "\r\"" + $"{DeviceMessage}" + "\"", $"{InMotionText.ClickAnyControlToContinue}", InstructionCharacter.Exclamation);
					case PumpsTestState.PumpTestRunningState:
						return new Instruction($"{InMotionText.PleaseWait}\n\n", "");
					default:
						switch (_activity.State)
						{
							case ChecklistActivityState.Started:
							case ChecklistActivityState.ReadyToFinish:
							case ChecklistActivityState.Finished:
								return new Instruction($"{InMotionText.ManualPumpTestInstruction}", $"{InMotionText.ClickFinishToEndTheTask}");
							default:
								// Any checklist state other than these three throws when the
								// getter runs, and the getter is read after every activity
								// property change.
								throw new ArgumentOutOfRangeException();
						}
			}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PumpsTestManualActivityViewModel" /> class.
		/// </summary>
		/// <param name="activity">act.</param>
		public PumpsTestManualActivityViewModel(PumpsTestManualActivity activity) : base(activity)
		{
			_activity = activity;
			_activity.PropertyChanged += _activity_PropertyChanged;

			// When validation errors change, the speed-gated start commands and proceeding must be
			// re-evaluated.
			ErrorsChanged += ViewModelErrorsChanged;

			// The async lambda becomes an async void action, so Execute returns as soon as the
			// activity call first yields and does not wait for it to finish.
			ResetMechanicsAsyncCommand = new DelegateCommand(async () => await _activity.ResetMechanicsAsync(), CanDo);

			// Start commands take a predicate bound to their own speed property, so an invalid
			// speed disables only its own start button; stop and reset commands check the state
			// only.
			StartFillPumpTestAsyncCommand = new DelegateCommand(async () => await _activity.StartFillPumpTestAsync(), CanDo(nameof(FillPumpSpeed)));

			StartRinsePumpTestAsyncCommand = new DelegateCommand(async () => await _activity.StartRinsePumpTestAsync(), CanDo(nameof(RinsePumpSpeed)));

			StartDryPumpTestAsyncCommand = new DelegateCommand(async () => await _activity.StartDryPumpTestAsync(), CanDo(nameof(DryPumpSpeed)));

			StopFillPumpTestAsyncCommand = new DelegateCommand(async () => await _activity.StopFillPumpTestAsync(), CanDo);

			StopRinsePumpTestAsyncCommand = new DelegateCommand(async () => await _activity.StopRinsePumpTestAsync(), CanDo);

			StopDryPumpTestAsyncCommand = new DelegateCommand(async () => await _activity.StopDryPumpTestAsync(), CanDo);

			// Text is turned into a number by IntFromString and back by ToString; a null value
			// turns into an empty string.
			RegisterProperty<uint?, string>(_activity, nameof(FillPumpSpeed), IntFromString, i => i.ToString());

			RegisterProperty<uint?, string>(_activity, nameof(RinsePumpSpeed), IntFromString, i => i.ToString());

			RegisterProperty<uint?, string>(_activity, nameof(DryPumpSpeed), IntFromString, i => i.ToString());
		}

		/// <summary>
		/// ViewModel errors change.
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e.</param>
		private void ViewModelErrorsChanged(object sender, DataErrorsChangedEventArgs e)
		{
			ProceedCommand.RaiseCanExecuteChanged();
			ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
			StartFillPumpTestAsyncCommand.RaiseCanExecuteChanged();
			StartRinsePumpTestAsyncCommand.RaiseCanExecuteChanged();
			StartDryPumpTestAsyncCommand.RaiseCanExecuteChanged();
			StopFillPumpTestAsyncCommand.RaiseCanExecuteChanged();
			StopRinsePumpTestAsyncCommand.RaiseCanExecuteChanged();
			StopDryPumpTestAsyncCommand.RaiseCanExecuteChanged();
		}

		private uint? IntFromString(string stringValue)
		{
			// NumberStyles.Any allows separators, exponents and signs: "1,500" gives 1500 and
			// "1e3" gives 1000, while "-5" or "abc" fails and gives null.
			if (uint.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out uint i))
				return i;

			return null;
		}

		private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Every name is raised whatever property changed on the activity, so e.PropertyName is
			// not looked at.
			RaisePropertyChanged(nameof(Instruction));
			RaisePropertyChanged(nameof(ActPumpsTestState));
			RaisePropertyChanged(nameof(ResultsList));
			RaisePropertyChanged(nameof(ProceedLabel));
			RaisePropertyChanged(nameof(FillPumpSpeed));
			RaisePropertyChanged(nameof(RinsePumpSpeed));
			RaisePropertyChanged(nameof(DryPumpSpeed));

			ProceedCommand.RaiseCanExecuteChanged();
			ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
			StartFillPumpTestAsyncCommand.RaiseCanExecuteChanged();
			StartRinsePumpTestAsyncCommand.RaiseCanExecuteChanged();
			StartDryPumpTestAsyncCommand.RaiseCanExecuteChanged();
			StopFillPumpTestAsyncCommand.RaiseCanExecuteChanged();
			StopRinsePumpTestAsyncCommand.RaiseCanExecuteChanged();
			StopDryPumpTestAsyncCommand.RaiseCanExecuteChanged();
		}

		private bool CanDo()
		{
			// Ready or failed are the only states in which the device accepts a new action, so a
			// running test or a mechanics reset disables every command.
			return (ActPumpsTestState == PumpsTestState.ReadyState || ActPumpsTestState == PumpsTestState.PumpTestFailedState);
		}

		private Func<bool> CanDo(string propertyName)
		{
			// A speed counts as valid only when GetErrors returns null for that property name.
			return () => ((ActPumpsTestState == PumpsTestState.ReadyState || ActPumpsTestState == PumpsTestState.PumpTestFailedState) && GetErrors(propertyName) == null);
		}

		/// <inheritdoc />
		public override async void Proceed()
		{
			// Async void override: callers cannot wait for the activity's Proceed to complete.
			await _activity.Proceed();
		}

		/// <inheritdoc />
		public override bool CanProceed()
		{
			// Unlike the start commands, proceeding is blocked by an error on any property, not
			// just one speed field.
			return (ActPumpsTestState == PumpsTestState.ReadyState || ActPumpsTestState == PumpsTestState.PumpTestFailedState) && !HasErrors;
		}		
	}
}
