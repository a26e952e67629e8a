using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate
{
    /// <summary>
    /// Base view model of the service date steps: the dates and the frequency go to the activity,
    /// whose checks become validation errors; Proceed finishes the step.
    /// </summary>
    public abstract class ServiceDateBaseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();

        /// <summary>
        /// The activity shown.
        /// </summary>
        protected readonly ServiceDateBaseActivity _activity;

        private readonly IMediaManager _mediaManager;
        private readonly IEventNotifier _eventNotifier;

        /// <summary>
        /// Gets the name of the activity.
        /// </summary>
        public string Name => _activity.Name;

        /// <summary>
        /// Gets the instruction shown while the dates are edited.
        /// </summary>
        protected abstract string ServiceDateInstruction { get; }

        /// <summary>
        /// Gets the document key of the service manual the step refers to; null for none.
        /// </summary>
        protected virtual string ChecklistServiceManualNumber => null;

        /// <summary>
        /// Gets the state of the activity.
        /// </summary>
        public ServiceDateActivityState ServiceDateActivityState => _activity.State;

        /// <summary>
        /// Gets a value whether the last service date can be changed.
        /// </summary>
        public bool CanEditLastServiceDate => _activity.CanEditLastServiceDate;

        /// <summary>
        /// Gets the frequencies offered.
        /// </summary>
        public IEnumerable<ServiceDateFrequency> Frequencies => new[]
        {
            ServiceDateFrequency.SelectFrequency,
            ServiceDateFrequency.InOneYear,
            ServiceDateFrequency.InSixMonths,
            ServiceDateFrequency.InThreeMonths,
            ServiceDateFrequency.DoNotLoad
        };

        /// <summary>
        /// Gets the instruction for the current state.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case ServiceDateActivityState.ReadyState:
                        return new Instruction(ServiceDateInstruction);
                    case ServiceDateActivityState.LoadDateState:
                        return new Instruction(CommonBaseClassesText.PleaseWait);
                    case ServiceDateActivityState.Error:
                    case ServiceDateActivityState.ErrorState:
                        return new Instruction(CommonBaseClassesText.FailedInstruction, InstructionCharacter.ExclamationPoint);
                    default:
                        return new Instruction(string.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the last service date.
        /// </summary>
        public DateTime LastServiceDate
        {
            get { return GetProperty<DateTime>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets the next service date.
        /// </summary>
        public DateTime NextServiceDate
        {
            get { return GetProperty<DateTime>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets the service frequency.
        /// </summary>
        public ServiceDateFrequency SelectedFrequency
        {
            get { return GetProperty<ServiceDateFrequency>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets a value whether the service manual can be opened.
        /// </summary>
        public bool IsServiceManualAvailable =>
            _mediaManager != null && ChecklistServiceManualNumber != null && _mediaManager.IsDocumentAvailable(ChecklistServiceManualNumber);

        /// <summary>
        /// Gets the command that finishes the step.
        /// </summary>
        public DelegateCommand ProceedCommand { get; }

        /// <summary>
        /// Gets the command that opens the service manual.
        /// </summary>
        public DelegateCommand OpenServiceManualCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDateBaseActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="eventNotifier">The event notifier that is told when the device connection is missing.</param>
        protected ServiceDateBaseActivityViewModel(ServiceDateBaseActivity activity, IEventNotifier eventNotifier)
            : this(activity, null, eventNotifier)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDateBaseActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="mediaManager">The media manager that opens the service manual; may be null.</param>
        /// <param name="eventNotifier">The event notifier that is told when the device connection is missing.</param>
        /// <exception cref="ArgumentNullException">activity or eventNotifier is null.</exception>
        protected ServiceDateBaseActivityViewModel(ServiceDateBaseActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
        {
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));
            if (eventNotifier == null)
                throw new ArgumentNullException(nameof(eventNotifier));

            _activity = activity;
            _mediaManager = mediaManager;
            _eventNotifier = eventNotifier;

            ErrorsChanged += ViewModel_ErrorsChanged;
            _activity.PropertyChanged += Activity_PropertyChanged;
            // Setting these properties is forwarded to the activity, whose setter exceptions become
            // validation errors instead of crashing the binding.
            RegisterProperty<DateTime>(_activity, nameof(LastServiceDate));
            RegisterProperty<DateTime>(_activity, nameof(NextServiceDate));
            RegisterProperty<ServiceDateFrequency>(_activity, nameof(SelectedFrequency));

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual, () => IsServiceManualAvailable);
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ServiceDateBaseActivity.State))
            {
                ProceedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ServiceDateActivityState));
            }
            // A chosen frequency sets the activity's next date; the screen shows it, without the
            // error of a date typed before.
            if (e.PropertyName == nameof(ServiceDateBaseActivity.NextServiceDate))
            {
                SetProperty(nameof(NextServiceDate), _activity.NextServiceDate);
            }
        }

        private void ViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }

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
                Logger.Error(ex);
            }
        }

        private bool CanProceed()
        {
            // Blocked while a date has a validation error or while the activity is not ready.
            return !HasErrors && _activity.State == ServiceDateActivityState.ReadyState;
        }

        private void OpenServiceManual()
        {
            _mediaManager.OpenDocument(ChecklistServiceManualNumber);
        }
    }
}
