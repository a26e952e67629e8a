using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Prism.Commands;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Style.Controls;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.BaseClasses.FirmwareUpdate
{
    /// <summary>
    /// View model of the firmware updates: the firmware list and selection, the instruction of
    /// each step and one proceed command that starts the update and, once it has ended, closes the
    /// activity.
    /// </summary>
    public class FirmwareUpdateBaseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        /// <summary>
        /// Whether the balance can be reached over Ethernet, as the user tells it.
        /// </summary>
        public enum Availability
        {
            Unknown,
            Available,
            Unavailable
        }

        private readonly FirmwareUpdateBaseActivity _activity;
        private readonly IEventNotifier _eventNotifier;
        private readonly IMediaManager _mediaManager;
        private Availability _ethernetAvailability;

        public FirmwareUpdateBaseActivityViewModel(FirmwareUpdateBaseActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            _eventNotifier = eventNotifier;
            _mediaManager = mediaManager;
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            _activity.PropertyChanged += Activity_PropertyChanged;
        }

        public string Name => _activity.Name;

        public FirmwareUpdateBaseActivity Activity => _activity;

        public ObservableCollection<IFirmware> Firmwares => _activity.Firmwares;

        public IFirmware SelectedFirmware
        {
            get { return _activity.SelectedFirmware; }
            set { _activity.SelectedFirmware = value; }
        }

        public int Progress => _activity.Progress;

        public IEnumerable<string> AvailableInterfaceNames => _activity.AvailableInterfaceNames;

        /// <summary>
        /// The serial port the update uses (the serial update); none: the connection of the core.
        /// </summary>
        public string InterfaceName
        {
            get { return _activity.InterfaceName; }
            set { _activity.InterfaceName = value; }
        }

        public bool IsUpdating => _activity.State != FirmwareUpdaterState.NotStarted && _activity.State != FirmwareUpdaterState.UpdateFinished && _activity.State != FirmwareUpdaterState.UpdateFailed;

        public Availability EthernetAvailability
        {
            get { return _ethernetAvailability; }
            set
            {
                _ethernetAvailability = value;
                RaisePropertyChanged(nameof(EthernetAvailability));
            }
        }

        public virtual Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case FirmwareUpdaterState.NotStarted:
                        return new Instruction(_activity.Instruction);
                    case FirmwareUpdaterState.UpdateFinished:
                        return new Instruction(Text.FirmwareUpdateFinishedInstruction);
                    case FirmwareUpdaterState.UpdateFailed:
                        return new Instruction(Text.FirmwareUpdateFailedInstruction, InstructionCharacter.Alert);
                    default:
                        return new Instruction(Text.FirmwareUpdateRunningInstruction);
                }
            }
        }

        public DelegateCommand ProceedCommand { get; }

        public string ProceedText
        {
            get
            {
                switch (_activity.State)
                {
                    case FirmwareUpdaterState.NotStarted:
                        return Text.StartFirmwareUpdate;
                    default:
                        return PRIRONOR.Lars3.Properties.Text.Finish;
                }
            }
        }

        /// <summary>
        /// Starts the update before it has run; afterwards closes the activity. The update
        /// catches its own failures.
        /// </summary>
        protected virtual async void Proceed()
        {
            if (_activity.State == FirmwareUpdaterState.NotStarted)
            {
                await _activity.UpdateAsync();
            }
            else
            {
                _activity.Finish();
            }
        }

        protected virtual bool CanProceed()
        {
            switch (_activity.State)
            {
                case FirmwareUpdaterState.NotStarted:
                    return _activity.SelectedFirmware != null;
                case FirmwareUpdaterState.UpdateFinished:
                case FirmwareUpdaterState.UpdateFailed:
                    return true;
                default:
                    return false;
            }
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ProceedText));
            RaisePropertyChanged(nameof(IsUpdating));
            RaisePropertyChanged(e.PropertyName);
            ProceedCommand.RaiseCanExecuteChanged();
        }
    }
}
