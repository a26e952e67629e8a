using System;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Base view model for modify data steps; it exposes the edited property and drives Proceed and
    /// Reset from the activity state.
    /// </summary>
    public abstract class ModifyDataActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly ModifyDataActivity _activity;
        private SingleStringBaseProperty _observedProperty;

        /// <summary>
        /// Gets the name of the activity.
        /// </summary>
        public string Name => _activity.Name;

        /// <summary>
        /// Gets the display name of the changed property.
        /// </summary>
        public string PropertyName => _activity.PropertyName;

        /// <summary>
        /// Gets the instruction shown while the value is edited.
        /// </summary>
        protected abstract string InstructionText { get; }

        /// <summary>
        /// Gets the media manager that opens documents for the step; may be null.
        /// </summary>
        protected IMediaManager MediaManager { get; }

        /// <summary>
        /// Gets a value whether the reset button is shown.
        /// </summary>
        public virtual bool ShowResetButton => true;

        /// <summary>
        /// Asks before unsaved changes are reset.
        /// </summary>
        public InteractionRequest<IConfirmation> CancelConfirmationRequest { get; }

        /// <summary>
        /// Asks for a comment when settings were changed.
        /// </summary>
        public InteractionRequest<IConfirmation> SettingsChangedCommentRequest { get; }

        /// <summary>
        /// Gets the edited property.
        /// </summary>
        public SingleStringBaseProperty SingleStringProperty => _activity.SingleStringProperty;

        /// <summary>
        /// Editing is allowed only while the value waits for changes, so the field locks during
        /// loading, after errors and once finished.
        /// </summary>
        public virtual bool CanEdit => IsEditing;

        /// <summary>
        /// Gets the command that writes the value (or closes the step after an error).
        /// </summary>
        public DelegateCommand ProceedCommand { get; }

        /// <summary>
        /// Gets the command that sets the value back to its default.
        /// </summary>
        public DelegateCommand ResetCommand { get; }

        /// <summary>
        /// Gets the instruction for the current state.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case ModifyDataState.Initializing:
                    case ModifyDataState.Editing:
                    case ModifyDataState.AwaitingUserModification:
                    case ModifyDataState.EditingMainContentRunning:
                        return new Instruction(InstructionText);
                    case ModifyDataState.Error:
                    case ModifyDataState.Failed:
                        return new Instruction(CommonBaseClassesText.FailedInstruction, InstructionCharacter.Warning);
                    case ModifyDataState.Loading:
                        return new Instruction(CommonBaseClassesText.PleaseWait);
                    default:
                        // Finished and any other state show an empty instruction.
                        return new Instruction(string.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the label of the proceed button.
        /// </summary>
        public virtual string ProceedLabel => CommonBaseClassesText.Finish;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyDataActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        protected ModifyDataActivityViewModel(ModifyDataActivity activity)
            : this(activity, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyDataActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="mediaManager">The media manager that opens documents for the step.</param>
        /// <exception cref="ArgumentNullException">activity is null.</exception>
        protected ModifyDataActivityViewModel(ModifyDataActivity activity, IMediaManager mediaManager)
        {
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));

            _activity = activity;
            MediaManager = mediaManager;

            CancelConfirmationRequest = new InteractionRequest<IConfirmation>();
            SettingsChangedCommentRequest = new InteractionRequest<IConfirmation>();

            // The async lambda makes Proceed fire and forget; exceptions from Execute are caught
            // inside it and turned into the Error state.
            ProceedCommand = new DelegateCommand(async () => await Proceed(), CanProceed);
            ResetCommand = new DelegateCommand(Reset, CanReset);

            ObserveProperty();
            _activity.PropertyChanged += Activity_PropertyChanged;
        }

        /// <summary>
        /// Reset is allowed only while the value waits for changes.
        /// </summary>
        public bool CanReset()
        {
            return IsEditing;
        }

        /// <summary>
        /// Proceed is allowed while editing a valid value, or after an error, the latter letting
        /// Execute complete the failed step.
        /// </summary>
        protected virtual bool CanProceed()
        {
            if (_activity.State == ModifyDataState.Error || _activity.State == ModifyDataState.Failed)
            {
                return true;
            }
            return IsEditing && (SingleStringProperty == null || !SingleStringProperty.HasErrors);
        }

        private bool IsEditing =>
            _activity.State == ModifyDataState.Editing ||
            _activity.State == ModifyDataState.AwaitingUserModification ||
            _activity.State == ModifyDataState.EditingMainContentRunning;

        /// <summary>
        /// Only State and property changes affect the commands and the instruction, so other
        /// notifications are ignored.
        /// </summary>
        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ModifyDataActivity.SingleStringProperty))
            {
                ObserveProperty();
                RaisePropertyChanged(nameof(SingleStringProperty));
            }
            if (e.PropertyName == nameof(ModifyDataActivity.State))
            {
                ProceedCommand.RaiseCanExecuteChanged();
                ResetCommand.RaiseCanExecuteChanged();

                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(CanEdit));
            }
        }

        /// <summary>
        /// The activity replaces its property during initialization, so the handler moves to the
        /// property the activity holds now.
        /// </summary>
        private void ObserveProperty()
        {
            if (_observedProperty != null)
                _observedProperty.PropertyChanged -= SingleStringProperty_PropertyChanged;
            _observedProperty = SingleStringProperty;
            if (_observedProperty != null)
                _observedProperty.PropertyChanged += SingleStringProperty_PropertyChanged;
        }

        private void SingleStringProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }

        private async Task Proceed()
        {
            await _activity.Execute();
        }

        /// <summary>
        /// With unsaved edits the user must confirm before the value is reset; declining keeps the
        /// edits.
        /// </summary>
        private void Reset()
        {
            try
            {
                if (_activity.HasUnsavedData)
                {
                    CancelConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.YesNo)
                    {
                        Title = Lars3.Properties.Text.CancelConfirmationTitle,
                        Content = Lars3.Properties.Text.CancelConfirmationMessage
                    },
                        r =>
                        {
                            if (r.Confirmed)
                            {
                                _activity.Reset();
                            }
                        });
                }
                else
                {
                    _activity.Reset();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
    }
}
