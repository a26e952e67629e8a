/*
 * View model that lets a user edit one string value and push it to the device through an
 * InMotionModifyDataActivity. It exposes the activity's SingleStringProperty for binding.
 * Editability, the shown instruction, and whether Proceed or Reset may run all derive from the
 * activity's State. Handlers for the activity's "State" notification and the property's "NewValue"
 * notification keep these bindings and command states current. Proceed runs the activity's
 * Execute, and Reset asks for confirmation first when the activity reports unsaved data.
 */
using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
 
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.ModifyData
{
    public abstract class InMotionModifyDataActivityViewModel : ValidatableObservableObject, IViewModel
    {
        protected static readonly ILogger Logger = new Logger();
        private readonly InMotionModifyDataActivity _activity;

        public string Name => _activity.Name;

        public string PropertyName => _activity.PropertyName;

        protected abstract string InstructionText { get; }

        public virtual bool ShowResetButton => true;

        public InteractionRequest<IConfirmation> CancelConfirmationRequest { get; }

        public InteractionRequest<IConfirmation> SettingsChangedCommentRequest { get; }

        public SingleStringBaseProperty SingleStringProperty => _activity.SingleStringProperty;

        /// <summary>
        /// Editing is allowed only in the Editing state, so the field locks while loading, after
        /// finishing and after an error.
        /// </summary>
        public virtual bool CanEdit => _activity.State == ModifyDataState.Editing;

        public bool CanReset()
        {
            return _activity.State == ModifyDataState.Editing;
        }

        /// <summary>
        /// True only in Editing or Error, and only when there are no validation errors. Proceeding
        /// from Error does not retry the write: Execute sees the Error state and just raises
        /// Completed.
        /// </summary>
        protected virtual bool CanProceed()
        {
            return (_activity.State == ModifyDataState.Editing || _activity.State == ModifyDataState.Error)
                   && !HasErrors && _activity.State != ModifyDataState.Loading && _activity.State != ModifyDataState.Finished;
        }

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand ResetCommand { get; }

        public virtual Instruction Instruction
        {
            get
            {
                // Finished has no case of its own and falls to the default, which shows an empty
                // instruction.
                switch (_activity.State)
                {
                    case ModifyDataState.Initializing:
                    case ModifyDataState.Editing:
                        return new Instruction(InstructionText);
                    case ModifyDataState.Error:
                        return new Instruction(CommonBaseClassesText.FailedInstruction, Text.InstrumentBusyInstruction, InstructionCharacter.Warning);
                    case ModifyDataState.Loading:
                        return new Instruction(Text.DownloadingDataInstruction, CommonBaseClassesText.PleaseWait);
                    default:
                        return new Instruction(string.Empty);
                }
            }
        }

        public virtual string ProceedLabel => CommonBaseClassesText.Finish;

        public InMotionModifyDataActivityViewModel(InMotionModifyDataActivity activity)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");

            _activity = activity;

            CancelConfirmationRequest = new InteractionRequest<IConfirmation>();
            SettingsChangedCommentRequest = new InteractionRequest<IConfirmation>();

            // The command wraps an async lambda, so it returns before Execute completes.
            // CanProceed is only re-evaluated when one of the handlers below calls
            // RaiseCanExecuteChanged.
            ProceedCommand = new DelegateCommand(async () => await Proceed(), CanProceed);
            ResetCommand = new DelegateCommand(Reset, CanReset);

            // Subscribes only if the property already exists at construction; a property assigned
            // to the activity later would not refresh ProceedCommand.
            if (SingleStringProperty != null)
                SingleStringProperty.PropertyChanged += SingleStringProperty_PropertyChanged;

            _activity.PropertyChanged += Activity_PropertyChanged;
        }

        private void Activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // CanEdit, Instruction and both command predicates all read State, so every State
            // change must refresh them.
            if (e.PropertyName == "State")
            {
                ProceedCommand.RaiseCanExecuteChanged();
                ResetCommand.RaiseCanExecuteChanged();

                RaisePropertyChanged("Instruction");
                RaisePropertyChanged("CanEdit");
            }
        }


        private void SingleStringProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Each edit re-queries CanProceed so the proceed button reflects the current
                // input.
                case "NewValue":
                    ProceedCommand.RaiseCanExecuteChanged();
                    break;
            }
        }


        private async Task Proceed()
        {
                await _activity.Execute();
        }

        /// <summary>
        /// Without unsaved data the reset happens at once. Otherwise it runs only inside the
        /// confirmation callback, when the user answers yes. In both paths the activity resets
        /// before the view model reloads its values. Exceptions are logged and not rethrown.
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
                                ResetToModelValues();
                            }
                        }
                    );
                }
                else
                {
                    _activity.Reset();
                    ResetToModelValues();
                }

            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
    }
}
