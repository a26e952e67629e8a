/*
 * Adapts ServiceActivity for the WPF view. The technician name and report list are registered
 * against the activity's Data, while the visibility flags, the instruction and the button label
 * are computed from ServiceState on each read. When the activity reports a ServiceState change,
 * every derived property and the proceed command's enabled state are raised again so the bindings
 * refresh. A single ProceedCommand starts the run in Ready and finishes it in ReadyToFinish,
 * NotConnected or Disconnected. ShowReportCommand opens a copied report file.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Ana.Properties;
using PRIRONOR.Lars3.Balance.Properties;

using Prism.Commands;
using Prism.Events;

namespace PRIRONOR.Lars3.Ana.Test
{
    public class ServiceActivityViewModel : ValidatableObservableObject, IViewModel
    {
        protected readonly IEventNotifier _eventNotifier;
        private readonly ServiceActivity _activity;
        private readonly Logger logger = new Logger();

        public string Name
        {
            get { return _activity.Name; }
        }

        public DelegateCommand ProceedCommand { get; }
        public DelegateCommand<string> ShowReportCommand { get; }

        public bool ShowTechnicianName
        {
            get
            {
                // The name is shown only before the run starts.
                return _activity.ServiceState == ServiceState.Ready ? true : false;
            }
        }
        public bool ShowProcessDescription
        {
            get
            {
                // The process description covers the time from entering service until the device
                // leaves ReadyForService.
                return (_activity.ServiceState == ServiceState.AwaitingService || _activity.ServiceState == ServiceState.ReadyForService) ? true : false;
            }
        }

        public bool ShowReports
        {
            get
            {
                // ShowReports and HasReports use the same two states.
                return (_activity.ServiceState == ServiceState.ReportsReceived || _activity.ServiceState == ServiceState.ReadyToFinish) ? true : false;


            }
        }

        public bool HasReports
        {
            get
            {
                return (_activity.ServiceState == ServiceState.ReportsReceived || _activity.ServiceState == ServiceState.ReadyToFinish) ? true : false;
            }
        }


        public bool CanChangeServiceTechnicianName
        {
            get
            {
                // Editing is allowed only in Ready, before EnterServiceAsync sends the name to the
                // device.
                return _activity.ServiceState == ServiceState.Ready;
            }
        }

        public string ServiceTechnicianName
        {
            get
            {
                return GetProperty<string>();
            }
            set
            {
                SetProperty(value);
                RaisePropertyChanged(nameof(ServiceTechnicianName));
            }
        }
 
        public string[] Reports
        {
            get
            {
                return GetProperty<string[]>();
            }
            set
            {
                SetProperty(value);
                RaisePropertyChanged(nameof(Reports));
            }
        }

        public ServiceActivityViewModel(
            ServiceActivity activity,
            IEventNotifier eventNotifier
            )
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            if (eventNotifier == null)
            {
                throw new ArgumentNullException(nameof(eventNotifier));
            }

            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;
            _eventNotifier = eventNotifier;

            // nameof gives just ServiceTechnicianName, so the registration carries the same name
            // as this class's property; the Reports registration below works the same way.
            RegisterProperty<string>(_activity.Data, nameof(ServiceActivity.Data.ServiceTechnicianName));

            RegisterProperty<string>(_activity.Data, nameof(ServiceActivity.Data.Reports));

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ShowReportCommand = new DelegateCommand<string>(ShowReport);
        }

        private void ShowReport(string file)
        {
            // Process.Start with a bare file path opens the copied report in its associated
            // application. The file is a name from Reports, joined to OutputPath where
            // ServiceActivity wrote it.
            Process.Start(Path.Combine(_activity.OutputPath, file));
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (e.PropertyName == nameof(ServiceActivity.ServiceState))
            {
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(CanChangeServiceTechnicianName));
                RaisePropertyChanged(nameof(HasReports));
                RaisePropertyChanged(nameof(ProceedLabel));
                RaisePropertyChanged(nameof(ShowTechnicianName));
                RaisePropertyChanged(nameof(ShowProcessDescription));
                RaisePropertyChanged(nameof(ShowReports));
                // Makes the button query CanProceed again, so it is enabled or disabled to match
                // the new state.
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public bool CanProceed()
        {
            // Matches the states that Proceed handles. In every other state the button is
            // disabled, which also keeps Finish from being called where it throws.
            return
                _activity.ServiceState == ServiceState.Ready ||
                _activity.ServiceState == ServiceState.ReadyToFinish ||
                _activity.ServiceState == ServiceState.NotConnected ||
                _activity.ServiceState == ServiceState.Disconnected;
        }

        public Instruction Instruction
        {
            get
            {
                switch (_activity.ServiceState)
                {
                    case ServiceState.Ready:
                        return new Instruction(AnaText.StartServiceInstruction);
                    case ServiceState.AwaitingService:
                        return new Instruction(AnaText.PerformServiceTasks);
                    case ServiceState.ReadyForService:
                        return new Instruction(AnaText.PerformServiceTasks);
                    case ServiceState.ServiceInProgress:
                        return new Instruction(Text.PleaseWait);
                    case ServiceState.AwaitingReports:
                        return new Instruction(Text.PleaseWait);
                    case ServiceState.SendServiceEvents:
                        return new Instruction(Text.PleaseWait);
                    case ServiceState.LeaveService:
                        return new Instruction(Text.PleaseWait);
                    case ServiceState.ReadyToFinish:
                        // Reports is null when the device listed no reports, so this separates an
                        // empty session from one whose reports were copied and sent.
                        if (_activity.Data.Reports == null)
                        {
                            return new Instruction(AnaText.NoReportsReceived, AnaText.ClickFinish);
                        }
                        else
                        {
                            return new Instruction(AnaText.ReportsDelivered,AnaText.ClickFinish);
                        }
                    case ServiceState.NotConnected:
                        return new Instruction(Text.ConnectionLostPlease, InstructionCharacter.Recover) ;
                    case ServiceState.Disconnected:
                        return new Instruction(Text.ConnectionLostPlease, InstructionCharacter.Recover) ;
                    default:
                        // Covers Finished, Inactive and any other state without text.
                        return new Instruction("");
                }
            }
        }


        /// <summary>
        /// In Ready, exceptions from StartAsync are caught here. A ConnectionRequiredException,
        /// which the activity throws when the core is not connected, is published as a
        /// ConnectionRequiredEvent; any other exception is only logged.
        /// </summary>
        private async void Proceed()
        {
            switch (_activity.ServiceState)
            {
                case ServiceState.Ready:
                    try
                    {
                        await _activity.StartAsync();
                    }
                    catch (ConnectionRequiredException e)
                    {
                        logger.Error(e.Message);
                        var ev = new ConnectionRequiredEvent();
                        _eventNotifier.Publish(ev);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e.Message);
                    }
                    break;

                case ServiceState.ReadyToFinish:
                case ServiceState.NotConnected:
                case ServiceState.Disconnected:
                    // Finish either completes at once (Disconnected) or leaves a request for the
                    // run loop.
                    _activity.Finish();
                    break;
            }
        }

        public string ProceedLabel
        {
            get
            {
                // The label is Start in Ready, Finish in ReadyToFinish and Close after a lost
                // connection. Every other state, where the button is disabled, shows Next.
                switch (_activity.ServiceState)
                {
                    case ServiceState.Ready:
                        return PRIRONOR.Lars3.Properties.Text.Start;
                    case ServiceState.ReadyToFinish:
                        return PRIRONOR.Lars3.Properties.Text.Finish;
                    case ServiceState.NotConnected:
                    case ServiceState.Disconnected:
                        return PRIRONOR.Lars3.Properties.Text.Close;
                    default:
                        return PRIRONOR.Lars3.Properties.Text.Next;
                }
            }
        }


    }
}
