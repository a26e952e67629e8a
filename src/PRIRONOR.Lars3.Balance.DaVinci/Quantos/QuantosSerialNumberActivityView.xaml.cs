/*
 * The code-behind loads the XAML view, and the view model wraps a QuantosSerialNumberActivity for
 * binding. The view model forwards the activity's serial numbers and state and maps the state to
 * an instruction. It runs the activity's Proceed through a command whose availability depends on
 * the state and on validation errors. Every property change on the activity re-raises all bound
 * properties and re-queries the command.
 */
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using System;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    public partial class QuantosSerialNumberActivityView : Style.Controls.ActivityView
    {
        public QuantosSerialNumberActivityView()
        {
            InitializeComponent();
        }
    }

    public class QuantosSerialNumberActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private QuantosSerialNumberActivity _activity;
        public DelegateCommand ProceedCommand { get; }

        public bool HasSampleChanger => _activity.HasSampleChanger;

        public QuantosSerialNumberActivityViewModel(QuantosSerialNumberActivity activity)
        {
            _activity = activity;
            // The command is re-queried whenever either new serial number on the activity changes,
            // in addition to the full refresh in the PropertyChanged handler.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed)
                .ObservesProperty(() => activity.NewQ3SerialNumber)
                .ObservesProperty(() => activity.NewQS30SerialNumber);

            // Registered by name against the activity; the two New… properties below read and
            // write through the base class's GetProperty and SetProperty.
            RegisterProperty<string>(_activity, nameof(_activity.NewQ3SerialNumber));
            RegisterProperty<string>(_activity, nameof(_activity.NewQS30SerialNumber));

            _activity.PropertyChanged += _activity_PropertyChanged;
        }
        
        public string Name => _activity.Name;
        public string CurrentQ3SerialNumber => _activity.CurrentQ3SerialNumber;
        public string CurrentQS30SerialNumber => _activity.CurrentQS30SerialNumber;
        public string NewQ3SerialNumber { get => GetProperty<string>(); set => SetProperty(value); }
        public string NewQS30SerialNumber { get => GetProperty<string>(); set => SetProperty(value); }

        /// <summary>
        /// EditState shows the serial-number prompt and ErrorState the failure text with an error
        /// marker. The finished, ready-to-finish and initialize states show an empty instruction.
        /// ReadyState is not listed and throws ArgumentOutOfRangeException.
        /// </summary>
        public Instruction Instruction
        {
            get
            {
                switch (_activity.ActQuantosSetSerialNumberState)
                {
                    case QuantosSerialNumberActivity.QuantosSetSerialNumberState.EditState:
                        return new Instruction(Text.SerialNumberInstruction);
                    case QuantosSerialNumberActivity.QuantosSetSerialNumberState.FinishedState:
                    case QuantosSerialNumberActivity.QuantosSetSerialNumberState.ReadyToFinishState:
                    case QuantosSerialNumberActivity.QuantosSetSerialNumberState.InitializeState:
                        return new Instruction("");
                    case QuantosSerialNumberActivity.QuantosSetSerialNumberState.ErrorState:
                        return new Instruction(Text.DataDownloadFailedIntruction, InstructionCharacter.Error);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Allows Proceed in EditState only when there are no validation errors, and in ErrorState
        /// always, so the user can go back to editing.
        /// </summary>
        public bool CanProceed()
        {
            return (_activity.ActQuantosSetSerialNumberState == QuantosSerialNumberActivity.QuantosSetSerialNumberState.EditState && !HasErrors ||
                    _activity.ActQuantosSetSerialNumberState == QuantosSerialNumberActivity.QuantosSetSerialNumberState.ErrorState);
        }

        /// <summary>
        /// The method is async void, so exceptions must be handled here: cancellation is ignored,
        /// and anything else is logged instead of propagating.
        /// </summary>
        private async void Proceed()
        {
            try {
                await _activity.Proceed();
            } catch (OperationCanceledException) {
                // Do nothing
        
            } catch (Exception exception) {
                Logger.Error(exception);
            }
        }

        private static readonly ILogger Logger = new Logger();

        public string ProceedLabel => PRIRONOR.Lars3.Properties.Text.Finish;

        /// <summary>
        /// Ignores which property changed and refreshes all six bound properties plus the command
        /// on any change of the activity.
        /// </summary>
        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(CurrentQ3SerialNumber));
            RaisePropertyChanged(nameof(CurrentQS30SerialNumber));
            RaisePropertyChanged(nameof(NewQ3SerialNumber));
            RaisePropertyChanged(nameof(NewQS30SerialNumber));
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ProceedLabel));
            ProceedCommand.RaiseCanExecuteChanged();
        }
    }
}
