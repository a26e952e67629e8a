/*
 * Connects a manual pump test activity to a view. The activity's test state, result and error
 * lists, and pump-presence flags are read straight from the activity, while pump type selections
 * and speed texts are registered against it in the constructor. Reset, start and stop commands
 * await the matching activity methods and are enabled only while the test state is ReadyState or
 * PumpTestFailedState. Start commands also need their pump's speed to have no validation errors.
 * Every activity change re-raises the forwarded properties and re-queries all commands, and every
 * validation change re-queries all commands.
 */
using Prism.Commands;
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Pumps
{
    public class PumpsTestManualActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// Every forwarded property and command delegate reads from this activity, so it is the
        /// single source of state for the view model.
        /// </summary>
        private readonly PumpsTestManualActivity _activity;

        #region Commands

        /// <summary>
        /// Each command is built in the constructor around an async lambda that awaits one activity
        /// method. Execute therefore returns once that method first yields, and the test state, not
        /// the command, blocks a second press.
        /// </summary>
        public DelegateCommand ResetMechanicsAsyncCommand { get; }
        public DelegateCommand StartPump1CwTestAsyncCommand { get; }
        public DelegateCommand StartPump1CcwTestAsyncCommand { get; }
        public DelegateCommand StartPump2CwTestAsyncCommand { get; }
        public DelegateCommand StartPump2CcwTestAsyncCommand { get; }
        public DelegateCommand StartPump3CwTestAsyncCommand { get; }
        public DelegateCommand StartPump3CcwTestAsyncCommand { get; }
        public DelegateCommand StartPump4CwTestAsyncCommand { get; }
        public DelegateCommand StartPump4CcwTestAsyncCommand { get; }
        public DelegateCommand StartPump5CwTestAsyncCommand { get; }
        public DelegateCommand StartPump5CcwTestAsyncCommand { get; }
        public DelegateCommand StartPump6CwTestAsyncCommand { get; }
        public DelegateCommand StartPump6CcwTestAsyncCommand { get; }

        public DelegateCommand StopPump1AsyncCommand { get; }
        public DelegateCommand StopPump2AsyncCommand { get; }
        public DelegateCommand StopPump3AsyncCommand { get; }
        public DelegateCommand StopPump4AsyncCommand { get; }
        public DelegateCommand StopPump5AsyncCommand { get; }
        public DelegateCommand StopPump6AsyncCommand { get; }

        #endregion

        #region Properties
        /// <summary>
        /// These getters hold no value of their own and raise no notification themselves; the view
        /// sees new values only when _activity_PropertyChanged re-raises their names.
        /// </summary>
        public PumpsTestState ActPumpsTestState => _activity.ActPumpsTestState;
        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;
        public ObservableCollection<PumpTypes> PumpTypeCollection => _activity.PumpTypeCollection;

        /// <summary>
        /// HasPumpN and HasSpr200PumpN pass through the activity's flags unchanged.
        /// </summary>
        public bool HasPump1 => _activity.HasPump1;
        public bool HasPump2 => _activity.HasPump2;
        public bool HasPump3 => _activity.HasPump3;
        public bool HasPump4 => _activity.HasPump4;
        public bool HasPump5 => _activity.HasPump5;
        public bool HasPump6 => _activity.HasPump6;
        public bool HasSpr200Pump1 => _activity.HasSpr200Pump1;
        public bool HasSpr200Pump2 => _activity.HasSpr200Pump2;
        public bool HasSpr200Pump3 => _activity.HasSpr200Pump3;
        public bool HasSpr200Pump4 => _activity.HasSpr200Pump4;
        public bool HasSpr200Pump5 => _activity.HasSpr200Pump5;
        public bool HasSpr200Pump6 => _activity.HasSpr200Pump6;
        /// <summary>
        /// Values are kept by GetProperty/SetProperty under the property name and are registered
        /// with the activity in the constructor.
        /// </summary>
        public PumpTypes SelectedPumpType1 { get { return GetProperty<PumpTypes>(); } set { SetProperty(value); } }
        public PumpTypes SelectedPumpType2 { get { return GetProperty<PumpTypes>(); } set { SetProperty(value); } }
        public PumpTypes SelectedPumpType3 { get { return GetProperty<PumpTypes>(); } set { SetProperty(value); } }
        public PumpTypes SelectedPumpType4 { get { return GetProperty<PumpTypes>(); } set { SetProperty(value); } }
        public PumpTypes SelectedPumpType5 { get { return GetProperty<PumpTypes>(); } set { SetProperty(value); } }
        public PumpTypes SelectedPumpType6 { get { return GetProperty<PumpTypes>(); } set { SetProperty(value); } }
        
        /// <summary>
        /// Used only to build the PumpTestFailedState instruction.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;
        /// <summary>
        /// Speeds are held as text so the view can bind input to them. The constructor registers
        /// them against the activity as uint? using IntFromString and ToString. The matching start
        /// commands check GetErrors for these names.
        /// </summary>
        public string Pump1Speed { get { return GetProperty<string>(); } set { SetProperty(value); } }
        public string Pump2Speed { get { return GetProperty<string>(); } set { SetProperty(value); } }
        public string Pump3Speed { get { return GetProperty<string>(); } set { SetProperty(value); } }
        public string Pump4Speed { get { return GetProperty<string>(); } set { SetProperty(value); } }
        public string Pump5Speed { get { return GetProperty<string>(); } set { SetProperty(value); } }
        public string Pump6Speed { get { return GetProperty<string>(); } set { SetProperty(value); } }
        public override Instruction Instruction
        {
            get
            {
                // The test state is checked before the checklist state. For example,
                // PumpTestRunningState combined with a Finished checklist still shows PleaseWait.
                switch (ActPumpsTestState)
                {
                    case PumpsTestState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);

                    case PumpsTestState.PumpTestFailedState:
                        // The device message is put in double quotes after a carriage return, and
                        // the Stop character marks the instruction as a halt until the user acts.
                        return new Instruction(InMotionText.MessageFromDevice + "\r\"" + DeviceMessage + "\"", InMotionText.ClickAnyControlToContinue, InstructionCharacter.Stop);
                    case PumpsTestState.PumpTestRunningState:
                        // Two newlines are appended to the first text and the second text is
                        // empty.
                        return new Instruction(InMotionText.PleaseWait + "\n\n", "");

                    default:
                        // Reached for ReadyState and any other test state not listed above.
                        // Started, ReadyToFinish and Finished all give the same instruction. Any
                        // other checklist state throws ArgumentOutOfRangeException from this
                        // getter.
                        switch (_activity.State)
                        {
                            case ChecklistActivityState.Started:
                                return  new Instruction(InMotionText.ManualPumpTestInstruction, InMotionText.ClickFinishToEndTheTask);

                            case ChecklistActivityState.ReadyToFinish:
                            case ChecklistActivityState.Finished:
                                return new Instruction(InMotionText.ManualPumpTestInstruction, InMotionText.ClickFinishToEndTheTask);
                        
                            default: 
                                throw new ArgumentOutOfRangeException();
                        }
                }
            }
        }

        #endregion

        /// <summary>
        /// Wires the activity's change event and this view model's ErrorsChanged to refresh
        /// handlers, then creates the commands and registers the bound properties.
        /// </summary>
        public PumpsTestManualActivityViewModel(PumpsTestManualActivity activity)
            : base(activity)
        {
            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;
            ErrorsChanged += ViewModelErrorsChanged;

            // DelegateCommand
            ResetMechanicsAsyncCommand = new DelegateCommand(async () => await _activity.ResetMechanicsAsync(), CanDo);

            // Pump type selections are registered without conversion, unlike the speeds below.
            RegisterProperty<PumpTypes>(_activity, nameof(SelectedPumpType1));
            RegisterProperty<PumpTypes>(_activity, nameof(SelectedPumpType2));
            RegisterProperty<PumpTypes>(_activity, nameof(SelectedPumpType3));
            RegisterProperty<PumpTypes>(_activity, nameof(SelectedPumpType4));
            RegisterProperty<PumpTypes>(_activity, nameof(SelectedPumpType5));
            RegisterProperty<PumpTypes>(_activity, nameof(SelectedPumpType6));

            // This calls the string overload of CanDo, which returns a Func<bool> bound to that
            // pump's speed property. Clockwise and counter-clockwise tests for the same pump
            // therefore share one speed check.
            StartPump1CwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump1CwTestAsync(), CanDo(nameof(Pump1Speed)));
            StartPump2CwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump2CwTestAsync(), CanDo(nameof(Pump2Speed)));
            StartPump3CwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump3CwTestAsync(), CanDo(nameof(Pump3Speed)));
            StartPump4CwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump4CwTestAsync(), CanDo(nameof(Pump4Speed)));
            StartPump5CwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump5CwTestAsync(), CanDo(nameof(Pump5Speed)));
            StartPump6CwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump6CwTestAsync(), CanDo(nameof(Pump6Speed)));
            StartPump1CcwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump1CcwTestAsync(), CanDo(nameof(Pump1Speed)));
            StartPump2CcwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump2CcwTestAsync(), CanDo(nameof(Pump2Speed)));
            StartPump3CcwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump3CcwTestAsync(), CanDo(nameof(Pump3Speed)));
            StartPump4CcwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump4CcwTestAsync(), CanDo(nameof(Pump4Speed)));
            StartPump5CcwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump5CcwTestAsync(), CanDo(nameof(Pump5Speed)));
            StartPump6CcwTestAsyncCommand = new DelegateCommand(async () => await _activity.StartPump6CcwTestAsync(), CanDo(nameof(Pump6Speed)));

            // Stop commands pass the parameterless CanDo as a method group, so a speed with a
            // validation error does not disable stopping.
            StopPump1AsyncCommand = new DelegateCommand(async () => await _activity.StopPump1Async(), CanDo);
            StopPump2AsyncCommand = new DelegateCommand(async () => await _activity.StopPump2Async(), CanDo);
            StopPump3AsyncCommand = new DelegateCommand(async () => await _activity.StopPump3Async(), CanDo);
            StopPump4AsyncCommand = new DelegateCommand(async () => await _activity.StopPump4Async(), CanDo);
            StopPump5AsyncCommand = new DelegateCommand(async () => await _activity.StopPump5Async(), CanDo);
            StopPump6AsyncCommand = new DelegateCommand(async () => await _activity.StopPump6Async(), CanDo);

            // IntFromString turns the bound text into uint?, and ToString turns the stored number
            // back into text.
            RegisterProperty<uint?, string>(_activity, nameof(Pump1Speed), IntFromString, i => i.ToString());
            RegisterProperty<uint?, string>(_activity, nameof(Pump2Speed), IntFromString, i => i.ToString());
            RegisterProperty<uint?, string>(_activity, nameof(Pump3Speed), IntFromString, i => i.ToString());
            RegisterProperty<uint?, string>(_activity, nameof(Pump4Speed), IntFromString, i => i.ToString());
            RegisterProperty<uint?, string>(_activity, nameof(Pump5Speed), IntFromString, i => i.ToString());
            RegisterProperty<uint?, string>(_activity, nameof(Pump6Speed), IntFromString, i => i.ToString());
        }

        /// <summary>
        /// Validation errors change what each start command and Proceed allow, so every command is
        /// re-queried on any change. The event's property name is not looked at.
        /// </summary>
        private void ViewModelErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            StartPump1CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump2CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump3CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump4CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump5CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump6CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump1CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump2CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump3CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump4CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump5CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump6CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StopPump1AsyncCommand.RaiseCanExecuteChanged();
            StopPump2AsyncCommand.RaiseCanExecuteChanged();
            StopPump3AsyncCommand.RaiseCanExecuteChanged();
            StopPump4AsyncCommand.RaiseCanExecuteChanged();
            StopPump5AsyncCommand.RaiseCanExecuteChanged();
            StopPump6AsyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Parses with NumberStyles.Any and the invariant culture, so thousands separators,
        /// surrounding whitespace and a zero fractional part are accepted. For example, "1,500"
        /// gives 1500 and " 42 " gives 42. Input that does not parse gives null, for example "1.5",
        /// "-5" (below zero for uint) or an empty string.
        /// </summary>
        private uint? IntFromString(string stringValue)
        {
            uint result;
            if (uint.TryParse(stringValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result)) return result;
            return null;
        }

        /// <summary>
        /// Ignores e.PropertyName and refreshes everything on any activity change. ErrorList,
        /// PumpTypeCollection and the SelectedPumpType properties are not in this list.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActPumpsTestState));
            RaisePropertyChanged(nameof(ResultsList));
            // This name is passed as a literal because the property it names is not declared here.
            RaisePropertyChanged("ProceedLabel");
            RaisePropertyChanged(nameof(Pump1Speed));
            RaisePropertyChanged(nameof(Pump2Speed));
            RaisePropertyChanged(nameof(Pump3Speed));
            RaisePropertyChanged(nameof(Pump4Speed));
            RaisePropertyChanged(nameof(Pump5Speed));
            RaisePropertyChanged(nameof(Pump6Speed));
            RaisePropertyChanged(nameof(HasPump1));
            RaisePropertyChanged(nameof(HasPump2));
            RaisePropertyChanged(nameof(HasPump3));
            RaisePropertyChanged(nameof(HasPump4));
            RaisePropertyChanged(nameof(HasPump5));
            RaisePropertyChanged(nameof(HasPump6));
            RaisePropertyChanged(nameof(HasSpr200Pump1));
            RaisePropertyChanged(nameof(HasSpr200Pump2));
            RaisePropertyChanged(nameof(HasSpr200Pump3));
            RaisePropertyChanged(nameof(HasSpr200Pump4));
            RaisePropertyChanged(nameof(HasSpr200Pump5));
            RaisePropertyChanged(nameof(HasSpr200Pump6));
            // Command availability depends on ActPumpsTestState, so each command is re-queried
            // after the state may have changed.
            ProceedCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            StartPump1CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump2CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump3CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump4CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump5CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump6CwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump1CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump2CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump3CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump4CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump5CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StartPump6CcwTestAsyncCommand.RaiseCanExecuteChanged();
            StopPump1AsyncCommand.RaiseCanExecuteChanged();
            StopPump2AsyncCommand.RaiseCanExecuteChanged();
            StopPump3AsyncCommand.RaiseCanExecuteChanged();
            StopPump4AsyncCommand.RaiseCanExecuteChanged();
            StopPump5AsyncCommand.RaiseCanExecuteChanged();
            StopPump6AsyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Shared guard for reset and stop: actions are allowed when idle (ReadyState) or after a
        /// failed test (PumpTestFailedState). They are refused while mechanics are resetting or a
        /// test is running.
        /// </summary>
        private bool CanDo()
        {
            return ActPumpsTestState == PumpsTestState.ReadyState
                   || (ActPumpsTestState == PumpsTestState.PumpTestFailedState);
        }

        /// <summary>
        /// Returns a closure instead of a bool so that DelegateCommand re-evaluates the check each
        /// time CanExecute is queried. Only a null result from GetErrors counts as error-free, so
        /// an empty error enumerable would still disable the command.
        /// </summary>
        private Func<bool> CanDo(string propertyName)
        {
            return () =>
            {
                return (ActPumpsTestState == PumpsTestState.ReadyState
                        || (ActPumpsTestState == PumpsTestState.PumpTestFailedState)) && GetErrors(propertyName) == null;
            };
        }

        /// <summary>
        /// Declared async void by the override signature, so the await in Proceed does not reach
        /// its caller. Changes the activity makes during Proceed flow back through
        /// _activity_PropertyChanged.
        /// </summary>
        public override async void Proceed()
        {
            await _activity.Proceed();
        }

        /// <summary>
        /// Uses HasErrors across all properties, unlike the start commands, which check one speed
        /// each. An invalid speed on any pump therefore blocks Proceed.
        /// </summary>
        public override bool CanProceed()
        {
            return (ActPumpsTestState == PumpsTestState.ReadyState || (ActPumpsTestState == PumpsTestState.PumpTestFailedState)) && !HasErrors;
        }
    }
}
