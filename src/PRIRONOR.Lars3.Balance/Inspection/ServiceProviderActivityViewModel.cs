/*
 * Presents the service provider activity to the view. Each address line is registered with the
 * validatable base against the activity property of the same name and is read and written through
 * GetProperty and SetProperty; the activity setters reject lines over 40 characters and a Line8
 * without "@". Proceed is enabled only while HasErrors is false, and it is re-evaluated on every
 * ErrorsChanged. Proceed runs Finish, publishes ConnectionRequiredEvent on connector errors, and
 * otherwise shows a red busy instruction and logs the error.
 */
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using System;
using Prism.Commands;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class ServiceProviderActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();

        private readonly ServiceProviderActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public string Name => _activity.Name;

        /// <summary>
        /// Starts with the provider prompt. Only the error path in Proceed replaces it, and nothing
        /// resets it afterwards.
        /// </summary>
        public Instruction Instruction { get; private set; } = new Instruction(Text.ServiceProviderInstruction, Text.ServiceProviderSubinstruction);

        public DelegateCommand ProceedCommand { get; }

        /// <summary>
        /// Reads straight from the activity without change notification. The activity sets the name
        /// on activation and may shorten it in Finish.
        /// </summary>
        public string ServiceTechnicianName => _activity.ServiceTechnicianName;

        public string Line1
        {
            get { return GetProperty<string>(nameof(Line1)); }
            set { SetProperty(nameof(Line1), value); }
        }

        public string Line2
        {
            get { return GetProperty<string>(nameof(Line2)); }
            set { SetProperty(nameof(Line2), value); }
        }

        public string Line3
        {
            get { return GetProperty<string>(nameof(Line3)); }
            set { SetProperty(nameof(Line3), value); }
        }

        public string Line4
        {
            get { return GetProperty<string>(nameof(Line4)); }
            set { SetProperty(nameof(Line4), value); }
        }

        public string Line5
        {
            get { return GetProperty<string>(nameof(Line5)); }
            set { SetProperty(nameof(Line5), value); }
        }

        public string Line6
        {
            get { return GetProperty<string>(nameof(Line6)); }
            set { SetProperty(nameof(Line6), value); }
        }

        public string Line7
        {
            get { return GetProperty<string>(nameof(Line7)); }
            set { SetProperty(nameof(Line7), value); }
        }

        public string Line8
        {
            get { return GetProperty<string>(nameof(Line8)); }
            set { SetProperty(nameof(Line8), value); }
        }

        public ServiceProviderActivityViewModel(ServiceProviderActivity activity, IEventNotifier eventNotifier)
        {
            _activity = activity ?? throw new ArgumentNullException(nameof(activity));
            _eventNotifier = eventNotifier ?? throw new ArgumentNullException(nameof(eventNotifier));

            // Created before the ErrorsChanged subscription and the registrations, because the
            // ErrorsChanged handler calls ProceedCommand.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);

            ErrorsChanged += ServiceProviderActivityViewModel_ErrorsChanged;

            RegisterProperty<string>(_activity, nameof(ServiceProviderActivity.Line1));
            RegisterProperty<string>(_activity, nameof(ServiceProviderActivity.Line2));
            RegisterProperty<string>(_activity, nameof(ServiceProviderActivity.Line3));
            RegisterProperty<string>(_activity, nameof(ServiceProviderActivity.Line4));
            RegisterProperty<string>(_activity, nameof(ServiceProviderActivity.Line5));
            RegisterProperty<string>(_activity, nameof(ServiceProviderActivity.Line6));
            RegisterProperty<string>(_activity, nameof(ServiceProviderActivity.Line7));
            RegisterProperty<string>(_activity, nameof(ServiceProviderActivity.Line8));
        }

        private void ServiceProviderActivityViewModel_ErrorsChanged(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Checks only for validation errors, not for unsaved changes, so Proceed on unchanged
        /// lines still writes and records them.
        /// </summary>
        private bool CanProceed()
        {
            return !HasErrors;
        }

        /// <summary>
        /// Finish handles a connector failure on switch-on itself by returning normally, so the
        /// connector catch here covers failures from the later writes. This is async void, so every
        /// error must end here.
        /// </summary>
        private async void Proceed()
        {
            try
            {
                await _activity.Finish();
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception ex)
            {
                // The activity is not marked as failed; only the instruction turns red, and it
                // stays red for the life of this view model.
                Instruction = new Instruction(Text.InstrumentBusyError, Text.InstrumentBusyInstruction, InstructionCharacter.BalanceRed);
                RaisePropertyChanged(nameof(Instruction));

                Logger.Error(ex);
            }
        }
    }
}
