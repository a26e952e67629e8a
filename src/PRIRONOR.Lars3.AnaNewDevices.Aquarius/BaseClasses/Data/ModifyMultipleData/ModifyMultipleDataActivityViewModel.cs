/*
 * Exposes a ModifyMultipleDataActivity to its view: the activity's name, property lists and edit
 * flag pass straight through, and its State becomes an Instruction. Two sources re-query the
 * Proceed command: changes to the activity's State and changes on any contained property. A State
 * change also refreshes Instruction and CanEdit. Proceed hands every press to the activity's
 * Execute, so the same button writes the values in Ready and completes the activity in Error or
 * ReadyToFinish. Subclasses supply the two registration-warning texts and can override the
 * instruction text and the manual number.
 */
using JetBrains.Annotations;
using System;
using System.Linq;
using Prism.Commands;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData
{
    /// <summary>
    /// Maps the activity state to instructions and drives the Proceed command. Both constructors
    /// subscribe to every property, so editing re-evaluates CanProceed.
    /// </summary>
    public abstract class ModifyMultipleDataActivityViewModel : ValidatableObservableObject, IViewModel
    {
        /// <summary>
        /// Static, so every instance shares one logger. Only Proceed uses it, for exceptions other
        /// than ConnectorException.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        private readonly ModifyMultipleDataActivity _activity;
        private readonly IEventNotifier _eventNotifier;
        /// <summary>
        /// Set only by the three-argument constructor. OpenServiceManual can only be reached
        /// through OpenServiceManualCommand, which that same constructor creates.
        /// </summary>
        private readonly IMediaManager _mediaManager;

        protected abstract string NotInDsmInstruction { get; }

        protected abstract string HasDifferentCustomerIdInstruction { get; }
        public string Name => _activity.Name;
        public DelegateCommand OpenServiceManualCommand { get; }

        /// <summary>
        /// Empty by default. The same number is used both to check availability and to open the
        /// document.
        /// </summary>
        protected virtual string ChecklistServiceManualNumber { get; } = string.Empty;

        /// <summary>
        /// To be overridden to allow setting a custom instruction text. Only used when in the "ready" state and all modules fulfill
        /// the requirements.
        /// </summary>
        protected virtual string InstructionText => AquariusText.SetCounterInstruction;

        /// <summary>
        /// Read from the activity on every access. Lists the activity assigns after this view model
        /// is built are visible here, but their properties carry no Counter_PropertyChanged
        /// subscription.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<IDevicePropertiesBaseList> PropertiesToModify =>
            _activity.PropertiesToModify;

        public DelegateCommand ProceedCommand { get; }

        public bool CanEdit => _activity.CanEdit;

        protected virtual bool CanProceed()
        {
            // In Ready, every list must be free of errors. Error and ReadyToFinish always allow
            // Proceed, which then completes the activity.
            return _activity.State == ModifyMultipleDataState.Ready && PropertiesToModify.All(propertyList => !propertyList.HasErrors)
                  || _activity.State == ModifyMultipleDataState.Error || _activity.State == ModifyMultipleDataState.ReadyToFinish;
        }

        public virtual Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case ModifyMultipleDataState.Ready:
                        // The DSM registration warning takes priority over the customer mismatch
                        // warning, so only one notice shows at a time.
                        if (!_activity.ModulesAreInDsm)
                        {
                            return new Instruction(NotInDsmInstruction,
                                InstructionText, InstructionCharacter.Notice);
                        }

                        if (!_activity.ModulesHaveSameCustomerIdAsEva)
                        {
                            return new Instruction(HasDifferentCustomerIdInstruction,
                                InstructionText, InstructionCharacter.Notice);
                        }

                        return new Instruction(InstructionText);
                    // CanProceed is false in Downloading, so Proceed stays disabled until the
                    // write ends and the state moves on.
                    case ModifyMultipleDataState.Downloading:
                        return new Instruction(Text.DownloadingDataInstruction);
                    case ModifyMultipleDataState.ReadyToFinish:
                        return new Instruction(Text.CountersClearedInstruction, InstructionCharacter.Checkmark);
                    // Reached after a failed write, or when a module activity finds no modules.
                    // Proceed is enabled here and then only completes the activity.
                    case ModifyMultipleDataState.Error:
                        return new Instruction(Text.DataDownloadFailedIntruction, AquariusText.EnsureModuleIsConnected, InstructionCharacter.ConnectionError);
                    default:
                        // Any state other than the four above throws here, so a new state needs
                        // its own case.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// This constructor leaves _mediaManager and OpenServiceManualCommand null.
        /// HasServiceManual tolerates a null media manager and returns false.
        /// </summary>
        public ModifyMultipleDataActivityViewModel(ModifyMultipleDataActivity activity, [NotNull] IEventNotifier eventNotifier)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (eventNotifier == null) throw new ArgumentNullException(nameof(eventNotifier));

            _activity = activity;
            _eventNotifier = eventNotifier;

            // DelegateCommand only re-queries CanProceed when RaiseCanExecuteChanged is called, so
            // the activity and property subscriptions below are what keep the button's enabled
            // state current.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);

            _activity.PropertyChanged += Activity_PropertyChanged;

            foreach (var propertyList in PropertiesToModify)
            {
                foreach (var property in propertyList.List)
                {
                    property.PropertyChanged += Counter_PropertyChanged;
                }
            }
        }

        public ModifyMultipleDataActivityViewModel(ModifyMultipleDataActivity activity, [NotNull] IMediaManager mediaManager, [NotNull] IEventNotifier eventNotifier)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (mediaManager == null) throw new ArgumentNullException(nameof(mediaManager));
            if (eventNotifier == null) throw new ArgumentNullException(nameof(eventNotifier));

            _activity = activity;
            _mediaManager = mediaManager;
            _eventNotifier = eventNotifier;

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);

            _activity.PropertyChanged += Activity_PropertyChanged;

            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);

            foreach (var propertyList in PropertiesToModify)
            {
                foreach (var property in propertyList.List)
                {
                    property.PropertyChanged += Counter_PropertyChanged;
                }
            }
        }

        private void OpenServiceManual()
        {
            _mediaManager.OpenDocument(ChecklistServiceManualNumber);
        }

        public bool HasServiceManual => _mediaManager?.IsDocumentAvailable(ChecklistServiceManualNumber) ?? false;

        private void Activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A state change affects the command, the instruction text and editability, so all
            // three are refreshed.
            if (e.PropertyName == nameof(_activity.State))
            {
                ProceedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(CanEdit));
            }
        }

        private void Counter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs for every property change without checking the name, so each edit re-runs the
            // HasErrors check over all lists.
            ProceedCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Async void: a ConnectorException asks for a reconnection, and any other exception is
        /// only logged.
        /// </summary>
        private async void Proceed()
        {
            try
            {
                // Downloading has no case, so a press during a write does nothing; CanProceed
                // already disables the command in that state.
                switch (_activity.State)
                {
                    case ModifyMultipleDataState.Ready:
                    case ModifyMultipleDataState.Error:
                    case ModifyMultipleDataState.ReadyToFinish:
                        // In Ready this writes the values; in Error or ReadyToFinish the activity
                        // only completes. Execute turns write failures into the Error state
                        // itself, so the catches below only see exceptions that escape that
                        // handling.
                        await _activity.Execute(); 
                        break;
                }

            }
            catch (ConnectorException)
            {
                // A lost connection is reported as an event instead of changing the activity's
                // State, which stays as it was.
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
    }
}
