/*
 * Presents the transport preparation activity: it maps the activity's DosingLiftState and device
 * message onto an instruction, a proceed button label and a proceed command. Each DosingLiftState
 * change from the activity re-raises all three derived properties and re-queries the command.
 * Proceeding forwards to the activity and logs any exception instead of letting it escape the
 * command.
 */
using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Text = PRIRONOR.Lars3.Properties.Text;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    public class TransportPreparationActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly TransportPreparationActivity _activity;
        private readonly IMediaManager _mediaManager;

        public DelegateCommand OpenQuantosServiceManualCommand { get; }

        public DelegateCommand ProceedCommand { get; }

        public string Name => _activity.Name;

        /// <summary>
        /// Raised again on every DosingLiftState change, so bindings see the same value as the
        /// activity.
        /// </summary>
        public DosingLiftState ActDosingLiftStateMoving => _activity.DosingLiftState;

        private string DeviceMessage => _activity.DeviceMessage;

        /// <summary>
        /// A state without a device message produces an empty instruction.
        /// </summary>
        public Instruction Instruction
        {
            get
            {
                // RunningState, ReadyState, ReadyToFinishState and FinishedState are handled
                // explicitly; ErrorState and any other value fall through to the device-message
                // check below.
                if (_activity.DosingLiftState == DosingLiftState.RunningState)
                {
                    return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.PleaseWait);
                }
                if (_activity.DosingLiftState == DosingLiftState.ReadyState)
                {
                    return new Instruction(DaVinciText.ClickNextToSetTheLiftAndDosingModule);
                }
                if (_activity.DosingLiftState == DosingLiftState.ReadyToFinishState)
                {
                    return new Instruction(DaVinciText.DosingModuleIsReadyForTransportation, PRIRONOR.Lars3.Balance.Properties.Text.ClickFinishToCloseTheActivity);
                }
                if (_activity.DosingLiftState == DosingLiftState.FinishedState)
                {
                    return new Instruction("", "");
                }

                // For ErrorState with DeviceMessage "abc" this yields a red instruction quoting
                // "abc"; VialRequested and VialNotAllowed set ErrorState without touching the
                // message, so the text checked here may be empty or left from an earlier Error.
                return DeviceMessage?.Length > 0
                    ? new Instruction(DaVinciText.MessageFromDevice + ": \"" + DeviceMessage + "\"",
                        DaVinciText.ConfirmResultAndClickFinishToEndTheTask, InstructionCharacter.Red)
                    : new Instruction("", "");
            }
        }

        public string ProceedLabel
        {
            get
            {
                // Error shows Close because the activity's Proceed cancels in that state; the last
                // two states show Finish.
                switch (_activity.DosingLiftState)
                {
                    case DosingLiftState.ErrorState:
                        return Text.Close;
                    case DosingLiftState.ReadyToFinishState:
                    case DosingLiftState.FinishedState:
                        return Text.Finish;
                    default:
                        return Text.Next;
                }
            }
        }
        public TransportPreparationActivityViewModel(TransportPreparationActivity activity, IMediaManager mediaManager)
        {
            _activity = activity;
            // Besides the explicit re-query in the activity handler, the command also re-evaluates
            // CanProceed whenever Instruction's change is raised.
            ProceedCommand = new DelegateCommand(async () => { await Proceed(); }, CanProceed)
                .ObservesProperty(() => Instruction);
            _mediaManager = mediaManager;
            OpenQuantosServiceManualCommand = new DelegateCommand(OpenQuantosServiceManual);
            _activity.PropertyChanged += _activity_PropertyChanged;
        }
        
        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_activity.DosingLiftState))
            {
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ProceedLabel));
                RaisePropertyChanged(nameof(ActDosingLiftStateMoving));
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Exceptions from the activity are logged, not rethrown: for example, proceeding in
        /// FinishedState makes the activity throw ArgumentOutOfRangeException, which ends here as a
        /// log entry.
        /// </summary>
        private async Task Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Only RunningState disables proceeding, so ErrorState and FinishedState stay clickable.
        /// </summary>
        public bool CanProceed()
        {
            if (_activity.DosingLiftState == DosingLiftState.RunningState)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the document registered under this key; HasOpenQuantosServiceManual checks the
        /// same key.
        /// </summary>
        private void OpenQuantosServiceManual()
        {
            _mediaManager.OpenDocument("QuantosServiceManualDocumentNumber");
        }

        public bool HasOpenQuantosServiceManual => _mediaManager.IsDocumentAvailable("QuantosServiceManualDocumentNumber");
    }
}
