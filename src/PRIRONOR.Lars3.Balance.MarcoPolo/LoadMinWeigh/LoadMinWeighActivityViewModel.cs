/*
 * Adapts LoadMinWeighActivity to its view. The edit fields are registered against the activity's
 * properties, and the two decimals use FromString and a current-culture ToString as their
 * conversions. Every activity property change refreshes the instruction, proceed label and edit
 * visibility. A State change also runs HandleNewState, which turns HandleNoConnection into a
 * connection attempt. ProceedCommand forwards to the activity's Proceed and is re-evaluated when
 * the instruction or the validation errors change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Prism.Commands;
using PRIRONOR.Lars3.Balance.MinWeigh;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh
{
    public class LoadMinWeighActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly LoadMinWeighActivity _activity;
        private readonly IEventNotifier _eventNotifier;
        private readonly ICore _core;
        public string Name => _activity.Name;
        public IList<ExpansionFactor> ExpansionFactorList => _activity.ExpansionFactorList;
        public DelegateCommand ProceedCommand { get; }
        /// <summary>
        /// The edit fields are shown only in EnterMinWeighValues.
        /// </summary>
        public bool IsEditViewVisible => _activity.State == LoadMinWeighState.EnterMinWeighValues;
        public Instruction Instruction
        {
            get
            {
                // Picks the message and icon for the current state; a state without a case throws
                // ArgumentOutOfRangeException.
                switch (_activity.State)
                {
                    case LoadMinWeighState.HandleNoConnection:
                        return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.NoCommunication, InstructionCharacter.Exclamation);
                    case LoadMinWeighState.InTryToConnectState:
                    case LoadMinWeighState.ConnectionDialogCanceledState:
                        return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.NoConnectionToTheBalance, InstructionCharacter.Exclamation);
                    case LoadMinWeighState.InInitState:
                        return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.PleaseWait);
                    case LoadMinWeighState.HandleWrongSoftwareVersion:
                        return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.LoadMinWeighDataNotSuported, InstructionCharacter.Exclamation);
                    case LoadMinWeighState.EnterMinWeighValues:
                        return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.EnterMinWeghDataAndClickNext);
                    case LoadMinWeighState.ReadyToFinish:
                    case LoadMinWeighState.Finished:
                        return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.DataSuccesfullyLoaded, InstructionCharacter.Checkmark);
                    case LoadMinWeighState.LoadingData:
                        return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.DownloadingDataInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        public string ProceedLabel
        {
            get
            {
                // Close for InTryToConnectState and the wrong-version state, Finish for
                // ReadyToFinish, and Next for every other state, including
                // ConnectionDialogCanceledState.
                switch (_activity.State)
                {
                    case LoadMinWeighState.InTryToConnectState:
                    case LoadMinWeighState.HandleWrongSoftwareVersion:
                        return Lars3.Properties.Text.Close;
                    case LoadMinWeighState.ReadyToFinish:
                        return Lars3.Properties.Text.Finish;
                    default:
                        return Lars3.Properties.Text.Next;
                }
            }
        }
        public string MethodName
        {
            get { return GetProperty<string>();}
            set { SetProperty(value);}
        }
        public string WeighingTolerance
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
        public string SmallestNetWeight
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
        public DateTime NextMinWeighTestDate
        {
            get { return GetProperty<DateTime>(); }
            set { SetProperty(value); }
        }
        public ExpansionFactor SelectedExpansionFactor
        {
            get { return GetProperty<ExpansionFactor>(); }
            set { SetProperty(value); }
        }

        public LoadMinWeighActivityViewModel(LoadMinWeighActivity activity, ICore core, IEventNotifier eventNotifier)
        {
            if (activity == null) throw new ArgumentNullException("activity");
            if (eventNotifier == null) throw new ArgumentNullException("eventNotifier");
            if (core == null) throw new ArgumentNullException("core");
            _activity = activity;
            _eventNotifier = eventNotifier;
            _core = core;
            // Decimals are shown in the current culture so that their separator matches what
            // FromString requires.
            RegisterProperty<decimal, string>(_activity, "WeighingTolerance",FromString, weighingTolerance => weighingTolerance.ToString(CultureInfo.CurrentCulture));
            RegisterProperty<decimal, string> (_activity, "SmallestNetWeight", FromString, smallestNetWeight =>smallestNetWeight.ToString(CultureInfo.CurrentCulture));
            RegisterProperty<string>(_activity, nameof(_activity.MethodName));
            RegisterProperty<ExpansionFactor>(_activity, nameof(_activity.SelectedExpansionFactor));
            RegisterProperty<DateTime>(_activity, nameof(_activity.NextMinWeighTestDate));
            
            // ObservesProperty re-evaluates CanProceed whenever a change of Instruction is raised,
            // and _activity_PropertyChanged raises one for every activity property change.
            ProceedCommand = new DelegateCommand(async () => await Proceed(), CanProceed).ObservesProperty(() => Instruction);
            _activity.PropertyChanged += _activity_PropertyChanged;
            ErrorsChanged += LoadMinWeighActivityViewModel_ErrorsChanged;
        }

        private void LoadMinWeighActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            // Validation errors feed into CanProceed, so the command is re-queried whenever they
            // change.
            ProceedCommand.RaiseCanExecuteChanged();
        }

        private async void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised for every activity property and not only State, because all three derived
            // values are computed from State on each read.
            RaisePropertyChanged(nameof(ProceedLabel));
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(IsEditViewVisible));
            if (e.PropertyName == "State")
            {
                await HandleNewState();
            }
        }
        private async Task Proceed()
        {
            await _activity.Proceed();
        }
        private async Task HandleNewState()
        {
            // Publishes the connection request and then checks the core. If it is connected, the
            // method continues through InTryToConnectState and Proceed back to the stored state;
            // otherwise it stops in ConnectionDialogCanceledState. Each SetActivityState raises
            // State again and re-enters this method, which does nothing for those states.
            if (_activity.State == LoadMinWeighState.HandleNoConnection)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
                if (_core.CoreState == CoreState.Connected)
                {
                    _activity.SetActivityState(LoadMinWeighState.InTryToConnectState);
                }
                else
                {
                    _activity.SetActivityState(LoadMinWeighState.ConnectionDialogCanceledState);
                    return;
                }
                await Proceed();
            }
        }

        private bool CanProceed()
        {
            // Blocks proceeding only while the core is connected and the state is init or loading,
            // or there are validation errors, unless the state is the wrong-version one. For
            // example, a validation error while editing disables the command when connected but
            // not when disconnected.
            if (_activity.State == LoadMinWeighState.InInitState || _activity.State == LoadMinWeighState.LoadingData || HasErrors)
            {
                if (_core.CoreState == CoreState.Connected)
                {
                    return _activity.State == LoadMinWeighState.HandleWrongSoftwareVersion;
                }
            }
            return true;
        }
        
        public decimal FromString (string stringValue)
        {
            // Null throws ArgumentNullException.
            if (stringValue == null)
            {
                throw new ArgumentNullException("stringValue");
            }

            if (stringValue.Length > 0)
            {
                // Text containing a comma or a point must contain the current culture's decimal
                // separator. With a comma-separator culture, "1.5" throws a bare ArgumentException
                // while "1,5" parses to 1.5.
                if (stringValue.Contains(",") || stringValue.Contains("."))
                {
                    if (!stringValue.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                    {
                        throw new ArgumentException();
                    }
                }
            }
            // Anything TryParse rejects, including empty text, throws with the range message.
            if (!decimal.TryParse(stringValue, NumberStyles.Any, CultureInfo.CurrentCulture, out var value))
            {
                throw new ArgumentException(PRIRONOR.Lars3.Balance.Properties.Text.ArgumentExceptionNotWithinExpectedRange);
            }
            return value;
        }
    }
}
