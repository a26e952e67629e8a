/*
 * View model for a manual stirrer test step that mirrors a StirrersTestManualActivity for the
 * view. State, results, errors, stirrer presence and the device message are read live from the
 * activity, while speed text and type selections are held locally and linked to the activity's
 * same-named properties through RegisterProperty. It exposes a reset command plus start and stop
 * commands for up to six stirrers. Any activity property change re-raises notices for the derived
 * properties and re-queries every command, and validation error changes re-query the commands.
 * Commands act only in ReadyState or StirrerTestFailedState, and a start command also needs
 * GetErrors to return null for its own speed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using Prism.Commands;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Stirrers
{
    public class StirrersTestManualActivityViewModel : ChecklistActivityViewModel
    {

        /// <summary>
        /// The same activity instance handed to the base class, and the only source of test state,
        /// lists and the device message.
        /// </summary>
        private readonly StirrersTestManualActivity _activity;

        public DelegateCommand ResetMechanicsAsyncCommand { get; }
        public DelegateCommand StartStirrer1AsyncCommand { get; }
        public DelegateCommand StartStirrer2AsyncCommand { get; }
        public DelegateCommand StartStirrer3AsyncCommand { get; }
        public DelegateCommand StartStirrer4AsyncCommand { get; }
        public DelegateCommand StartStirrer5AsyncCommand { get; }
        public DelegateCommand StartStirrer6AsyncCommand { get; }

        public DelegateCommand StopStirrer1AsyncCommand { get; }
        public DelegateCommand StopStirrer2AsyncCommand { get; }
        public DelegateCommand StopStirrer3AsyncCommand { get; }
        public DelegateCommand StopStirrer4AsyncCommand { get; }
        public DelegateCommand StopStirrer5AsyncCommand { get; }
        public DelegateCommand StopStirrer6AsyncCommand { get; }

        /// <summary>
        /// Read from the activity on every access with no cached copy, so the view only sees
        /// changes when _activity_PropertyChanged re-raises it.
        /// </summary>
        public StirrersTestState ActStirrersTestState => _activity.ActStirrersTestState;
        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

        public ObservableCollection<StirrerTypes> StirrerTypeCollection => _activity.StirrerTypeCollection;

        /// <summary>
        /// Pass-through flags that are refreshed together whenever the activity reports any change.
        /// </summary>
        public bool HasStirrer1 => _activity.HasStirrer1;
        public bool HasStirrer2 => _activity.HasStirrer2;
        public bool HasStirrer3 => _activity.HasStirrer3;
        public bool HasStirrer4 => _activity.HasStirrer4;
        public bool HasStirrer5 => _activity.HasStirrer5;
        public bool HasStirrer6 => _activity.HasStirrer6;

        /// <summary>
        /// Used only to build the warning text for the failed state.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;

        #region Properties


        /// <summary>
        /// Stored in the base property bag; the constructor links each one to the activity property
        /// of the same name without a converter.
        /// </summary>
        public StirrerTypes SelectedStirrerType1
        {
            get => GetProperty<StirrerTypes>();
            set => SetProperty(value);
        }

        public StirrerTypes SelectedStirrerType2
        {
            get => GetProperty<StirrerTypes>();
            set => SetProperty(value);
        }

        public StirrerTypes SelectedStirrerType3
        {
            get => GetProperty<StirrerTypes>();
            set => SetProperty(value);
        }

        public StirrerTypes SelectedStirrerType4
        {
            get => GetProperty<StirrerTypes>();
            set => SetProperty(value);
        }

        public StirrerTypes SelectedStirrerType5
        {
            get => GetProperty<StirrerTypes>();
            set => SetProperty(value);
        }

        public StirrerTypes SelectedStirrerType6
        {
            get => GetProperty<StirrerTypes>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Raw text as entered; the constructor links it to the activity through IntFromString, so
        /// text that does not parse becomes null on the activity side.
        /// </summary>
        public string Stirrer1Speed
        {
            get => GetProperty<string>();
            set
            {
                SetProperty(value);
            }
        }

        public string Stirrer2Speed
        {
            get => GetProperty<string>();
            set
            {
                SetProperty(value);
            }
        }

        public string Stirrer3Speed
        {
            get => GetProperty<string>();
            set
            {
                SetProperty(value);
            }
        }

        public string Stirrer4Speed
        {
            get => GetProperty<string>();
            set
            {
                SetProperty(value);
            }
        }

        public string Stirrer5Speed
        {
            get => GetProperty<string>();
            set
            {
                SetProperty(value);
            }
        }

        public string Stirrer6Speed
        {
            get => GetProperty<string>();
            set
            {
                SetProperty(value);
            }
        }
        
        #endregion

        /// <summary>
        /// The test state is checked first, and the checklist state only matters when the test is
        /// in none of the reset, failed or running states. For example, ReadyState with the
        /// activity Started gives the manual instruction with the finish hint, while any checklist
        /// state other than Started, ReadyToFinish or Finished throws ArgumentOutOfRangeException
        /// from this getter.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                switch (ActStirrersTestState)
                {
                    case StirrersTestState.ResetMechanicsState:
                        return new Instruction(
                            InMotionText.ResetMechanics,
                            InMotionText.PleaseWait);
                    case StirrersTestState.StirrerTestFailedState:
                        // The device text follows a carriage return and is wrapped in double
                        // quotes, shown with the warning character.
                        return new Instruction(
                            InMotionText.MessageFromDevice + "\r" + "\"" + DeviceMessage + "\"",
                            InMotionText.ClickAnyControlToContinue,
                            InstructionCharacter.Warning);
                    case StirrersTestState.StirrerTestRunningState:
                        return new Instruction(
                            InMotionText.PleaseWait + "\n\n",
                            "");
                    default:
                        {
                            switch (_activity.State)
                            {
                                case ChecklistActivityState.Started:
                                case ChecklistActivityState.ReadyToFinish:
                                case ChecklistActivityState.Finished:
                                    return new Instruction(
                                        InMotionText.ManualStirrerTestInstruction,
                                        InMotionText.ClickFinishToEndTheTask);
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }

                }
            }
        }

        /// <summary>
        /// Subscribing to the activity and to this view model's own ErrorsChanged is what keeps
        /// bindings and command enablement current.
        /// </summary>
        public StirrersTestManualActivityViewModel(StirrersTestManualActivity activity)
            : base(activity)
        {
            _activity = activity;

            _activity.PropertyChanged += _activity_PropertyChanged;
            ErrorsChanged += ViewModelErrorsChanged;

            // DelegateCommand takes an Action, so each async lambda runs as async void and Execute
            // returns before the awaited activity call completes. Reset and stop use the
            // parameterless CanDo, gated by state alone.
            ResetMechanicsAsyncCommand = new DelegateCommand(async () => await _activity.ResetMechanicsAsync(), CanDo);
            // Each start command gets its own closure bound to its speed name, so an error on one
            // speed disables only that start command.
            StartStirrer1AsyncCommand = new DelegateCommand(async () => await _activity.StartStirrer1TestAsync(), CanDo(nameof(Stirrer1Speed)));
            StartStirrer2AsyncCommand = new DelegateCommand(async () => await _activity.StartStirrer2TestAsync(), CanDo(nameof(Stirrer2Speed)));
            StartStirrer3AsyncCommand = new DelegateCommand(async () => await _activity.StartStirrer3TestAsync(), CanDo(nameof(Stirrer3Speed)));
            StartStirrer4AsyncCommand = new DelegateCommand(async () => await _activity.StartStirrer4TestAsync(), CanDo(nameof(Stirrer4Speed)));
            StartStirrer5AsyncCommand = new DelegateCommand(async () => await _activity.StartStirrer5TestAsync(), CanDo(nameof(Stirrer5Speed)));
            StartStirrer6AsyncCommand = new DelegateCommand(async () => await _activity.StartStirrer6TestAsync(), CanDo(nameof(Stirrer6Speed)));

            StopStirrer1AsyncCommand = new DelegateCommand(async () => await _activity.StopStirrer1Async(), CanDo);
            StopStirrer2AsyncCommand = new DelegateCommand(async () => await _activity.StopStirrer2Async(), CanDo);
            StopStirrer3AsyncCommand = new DelegateCommand(async () => await _activity.StopStirrer3Async(), CanDo);
            StopStirrer4AsyncCommand = new DelegateCommand(async () => await _activity.StopStirrer4Async(), CanDo);
            StopStirrer5AsyncCommand = new DelegateCommand(async () => await _activity.StopStirrer5Async(), CanDo);
            StopStirrer6AsyncCommand = new DelegateCommand(async () => await _activity.StopStirrer6Async(), CanDo);

            // nameof(_activity.Stirrer1Speed) yields "Stirrer1Speed", the same name as this
            // class's property. The first lambda converts view text to the activity value and the
            // second converts the activity value back to text.
            RegisterProperty(_activity, nameof(_activity.Stirrer1Speed), (string stringValue) => IntFromString(stringValue), i => i.ToString());
            RegisterProperty(_activity, nameof(_activity.Stirrer2Speed), (string stringValue) => IntFromString(stringValue), i => i.ToString());
            RegisterProperty(_activity, nameof(_activity.Stirrer3Speed), (string stringValue) => IntFromString(stringValue), i => i.ToString());
            RegisterProperty(_activity, nameof(_activity.Stirrer4Speed), (string stringValue) => IntFromString(stringValue), i => i.ToString());
            RegisterProperty(_activity, nameof(_activity.Stirrer5Speed), (string stringValue) => IntFromString(stringValue), i => i.ToString());
            RegisterProperty(_activity, nameof(_activity.Stirrer6Speed), (string stringValue) => IntFromString(stringValue), i => i.ToString());

            RegisterProperty<StirrerTypes>(_activity, nameof(_activity.SelectedStirrerType1));
            RegisterProperty<StirrerTypes>(_activity, nameof(_activity.SelectedStirrerType2));
            RegisterProperty<StirrerTypes>(_activity, nameof(_activity.SelectedStirrerType3));
            RegisterProperty<StirrerTypes>(_activity, nameof(_activity.SelectedStirrerType4));
            RegisterProperty<StirrerTypes>(_activity, nameof(_activity.SelectedStirrerType5));
            RegisterProperty<StirrerTypes>(_activity, nameof(_activity.SelectedStirrerType6));
        }

        /// <summary>
        /// NumberStyles.Any with the invariant culture accepts surrounding whitespace, a sign,
        /// thousands separators, a decimal point and an exponent, but the result must be a whole
        /// number that fits in uint. For example, "1,200" gives 1200 and "1.0" gives 1, while "-5",
        /// "1.5", "4294967296" and null all give null.
        /// </summary>
        private uint? IntFromString(string stringValue)
        {
            if (uint.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out uint val))
            {
                return val;
            }

            return null;
        }

        /// <summary>
        /// The event name is not inspected, so every activity change, whatever it is, refreshes all
        /// dependent bindings at once.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActStirrersTestState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));

            RaisePropertyChanged(nameof(Stirrer1Speed));
            RaisePropertyChanged(nameof(Stirrer2Speed));
            RaisePropertyChanged(nameof(Stirrer3Speed));
            RaisePropertyChanged(nameof(Stirrer4Speed));
            RaisePropertyChanged(nameof(Stirrer5Speed));
            RaisePropertyChanged(nameof(Stirrer6Speed));

            RaisePropertyChanged(nameof(HasStirrer1));
            RaisePropertyChanged(nameof(HasStirrer2));
            RaisePropertyChanged(nameof(HasStirrer3));
            RaisePropertyChanged(nameof(HasStirrer4));
            RaisePropertyChanged(nameof(HasStirrer5));
            RaisePropertyChanged(nameof(HasStirrer6));

            // CanExecute is re-queried here because CanDo reads ActStirrersTestState live, and the
            // commands would otherwise keep stale enablement after a state change.
            ProceedCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer1AsyncCommand.RaiseCanExecuteChanged();
            StartStirrer2AsyncCommand.RaiseCanExecuteChanged();
            StartStirrer3AsyncCommand.RaiseCanExecuteChanged();
            StartStirrer4AsyncCommand.RaiseCanExecuteChanged();
            StartStirrer5AsyncCommand.RaiseCanExecuteChanged();
            StartStirrer6AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer1AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer2AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer3AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer4AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer5AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer6AsyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Validation changes only alter CanDo(name) and CanProceed results, so only command
        /// enablement is refreshed and no property notices are raised.
        /// </summary>
        private void ViewModelErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            StartStirrer1AsyncCommand.RaiseCanExecuteChanged();
            StartStirrer2AsyncCommand.RaiseCanExecuteChanged();
            StartStirrer3AsyncCommand.RaiseCanExecuteChanged();
            StartStirrer4AsyncCommand.RaiseCanExecuteChanged();
            StartStirrer5AsyncCommand.RaiseCanExecuteChanged();
            StartStirrer6AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer1AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer2AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer3AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer4AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer5AsyncCommand.RaiseCanExecuteChanged();
            StopStirrer6AsyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The failed state counts as ready, so reset, stop and start stay usable after a device
        /// error; they are disabled during reset and while a test is running.
        /// </summary>
        private bool CanDo() => ActStirrersTestState == StirrersTestState.ReadyState || ActStirrersTestState == StirrersTestState.StirrerTestFailedState;

        /// <summary>
        /// The returned closure is evaluated on every CanExecute query, not at construction. For
        /// example, in ReadyState with GetErrors("Stirrer3Speed") non-null, only
        /// StartStirrer3AsyncCommand is disabled.
        /// </summary>
        private Func<bool> CanDo(string propertyName) => () => (ActStirrersTestState == StirrersTestState.ReadyState || ActStirrersTestState == StirrersTestState.StirrerTestFailedState) && GetErrors(propertyName) == null;

        /// <summary>
        /// As an async void override, this returns to the caller at the first incomplete await
        /// inside the activity's Proceed.
        /// </summary>
        public override async void Proceed()
        {
            await _activity.Proceed();
        }

        /// <summary>
        /// The state gate matches CanDo, but HasErrors covers every property, so an invalid speed
        /// on any stirrer blocks proceeding, while a start command only checks its own speed.
        /// </summary>
        public override bool CanProceed()
        {
            return ((ActStirrersTestState == StirrersTestState.ReadyState ||
                     ActStirrersTestState == StirrersTestState.StirrerTestFailedState)
                    && !HasErrors);
        }
    }
}
