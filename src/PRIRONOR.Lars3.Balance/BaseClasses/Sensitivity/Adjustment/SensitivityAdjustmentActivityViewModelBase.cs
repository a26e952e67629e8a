/*
 * Wraps a SensitivityAdjustmentActivityBase and turns its State, ErrorState, Result and
 * ResultString into bindable properties and three Prism commands. None of the derived properties
 * are cached; each one reads the activity again when the view reads it. The constructor subscribes
 * to the activity's PropertyChanged, and each State or ErrorState change re-raises
 * CanExecuteChanged and the property notifications, so the view re-reads those values. Proceed
 * starts the activity from Activated and finishes it from ReadyToFinish. Reset asks for
 * confirmation first when the activity reports unsaved data, and Repeat forwards straight to the
 * activity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment
{
    /// <summary>
    /// Binds the adjustment activity to the view: it maps state and error to the instruction text,
    /// the button labels and when each command is enabled.
    /// </summary>
    public abstract class SensitivityAdjustmentActivityViewModelBase : ValidatableObservableObject, IViewModel
    {
        /// <summary>
        /// Static, so one logger is shared by all instances of every derived view model.
        /// </summary>
        protected static readonly ILogger Logger = new Logger();
        /// <summary>
        /// Set once in the constructor and checked for null there, so every member below can use it
        /// without a null check.
        /// </summary>
        private readonly SensitivityAdjustmentActivityBase _activity;
        private readonly IEventNotifier _eventNotifier;

        /// <summary>
        /// The returned object is the activity's ObservableCollection itself, so a view bound to it
        /// sees entries added and removed by the activity's step log updates.
        /// </summary>
        public IEnumerable<SensitivityMeasurement> StepLogs => _activity.StepLogs;
        public string Name => _activity.Name;

        /// <summary>
        /// Only the measuring, weight-handling, mode-switch and ready states show the measurement
        /// list, and only when the adjustment allows it.
        /// </summary>
        public bool MeasurementVisible => (_activity.State == SensitivityAdjustmentState.AdjustmentProceeding
            || _activity.State == SensitivityAdjustmentState.TakingMeasurement
            || _activity.State == SensitivityAdjustmentState.UnloadingInternalWeight
            || _activity.State == SensitivityAdjustmentState.LoadingInternalWeight
            || _activity.State == SensitivityAdjustmentState.PushInternalWeight
            || _activity.State == SensitivityAdjustmentState.ReadyToFinish
            || _activity.State == SensitivityAdjustmentState.SwitchingMode
            || _activity.State == SensitivityAdjustmentState.LoadExternalWeight
            || _activity.State == SensitivityAdjustmentState.UnloadExternalWeight)
            && _activity.ShowMeasurements; 

        /// <summary>
        /// The correction is shown only for a passed run that produced a result string; for
        /// example, a Failed run in ReadyToFinish shows no results even when a correction value
        /// exists. The activity sets Result and ResultString before it moves to ReadyToFinish, so
        /// the notification raised for that State change already sees both values.
        /// </summary>
        public virtual bool ResultsVisible => _activity.State == SensitivityAdjustmentState.ReadyToFinish && _activity.Result == ExecutorResult.Passed && HasCorrectionValue;

        /// <summary>
        /// The activity stores either an empty string or a formatted value ending in " %", never
        /// whitespace alone, so this is true only when a correction was reported.
        /// </summary>
        public bool HasCorrectionValue => !string.IsNullOrEmpty(_activity.ResultString);

        public DelegateCommand ProceedCommand { get; }
        public DelegateCommand ResetCommand { get; }
        public DelegateCommand RepeatCommand { get; }
        /// <summary>
        /// The Reset confirmation goes through this request, so a view must handle it; the callback
        /// that performs the reset runs only when the request is answered.
        /// </summary>
        public InteractionRequest<IConfirmation> CancelConfirmationRequest { get; }

        /// <summary>
        /// Proceed stays enabled with InstrumentBusy, but Proceed only acts in Activated and
        /// ReadyToFinish.
        /// </summary>
        public virtual bool CanProceed()
        {
            // In AwaitingSettingsConfirmation, which the activity sets together with
            // InstrumentBusy after a failure, this base rule returns false even though
            // ProceedLabel reads Start there.
            return (_activity.State == SensitivityAdjustmentState.Activated
                 || _activity.State == SensitivityAdjustmentState.ReadyToFinish)
                && (ErrorState == ErrorState.NoError || ErrorState == ErrorState.InstrumentBusy);
        }

        /// <summary>
        /// Reset is not offered while idle, around a mode switch, after settings confirmation or
        /// when ready to finish, and not at all while any error is set.
        /// </summary>
        public virtual bool CanReset()
        {
            // This leaves Reset enabled only during running steps such as Started,
            // TakingMeasurement or LoadExternalWeight, where the activity's Reset cancels the
            // running adjustment.
            return (_activity.State != SensitivityAdjustmentState.Activated
                && _activity.State != SensitivityAdjustmentState.SwitchingMode
                && _activity.State != SensitivityAdjustmentState.AwaitingApprovedModeSwitch
                && _activity.State != SensitivityAdjustmentState.SettingsConfirmed
                && _activity.State != SensitivityAdjustmentState.ReadyToFinish)
                && _activity.ErrorState == ErrorState.NoError;
        }

        public bool CanRepeat()
        {
            // Matches the activity's own guard, which ignores Repeat in any other state, so the
            // button state and the activity's behaviour agree.
            return _activity.State == SensitivityAdjustmentState.ReadyToFinish;
        }

        public virtual string ProceedLabel
        {
            get
            {
                // Activated and AwaitingSettingsConfirmation both read Start, and ReadyToFinish
                // reads Finish; every other state, including Finished, falls to Next.
                switch (_activity.State)
                {
                    case SensitivityAdjustmentState.Activated:
                        return Text.Start;
                    case SensitivityAdjustmentState.AwaitingSettingsConfirmation:
                        return Text.Start;
                    case SensitivityAdjustmentState.ReadyToFinish:
                        return Text.Finish;
                    default:
                        return Text.Next;
                }
            }
        }

        protected IEventNotifier EventNotifier => _eventNotifier;
        protected SensitivityAdjustmentActivityBase Activity => _activity;
        /// <summary>
        /// The activity has already formatted this string with the current culture's decimal
        /// separator and a " %" suffix, so it is shown exactly as stored.
        /// </summary>
        public string DisplayResultString => _activity.ResultString;
        public ExecutorResult Result => _activity.Result;
        public ErrorState ErrorState => _activity.ErrorState;

        /// <summary>
        /// A new Instruction is built on every read, so only the Instruction change notifications
        /// make the view refresh it.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                // An error state takes priority over the step instruction.
                switch (ErrorState)
                {
                    case ErrorState.NoValidWeight:
                        return new Instruction(Balance.Properties.Text.NoValidWeightError, Balance.Properties.Text.NoValidWeightInstruction, InstructionCharacter.Information);
                    case ErrorState.WrongBalanceUnit:
                        return new Instruction(Balance.Properties.Text.InvalidBalanceUnitSettingError, Balance.Properties.Text.InvalidBalanceUnitSettingInstruction, InstructionCharacter.Information);
                    case ErrorState.WrongDsmUnit:
                        return new Instruction(Balance.Properties.Text.UnsupportedDsmUnitError, Balance.Properties.Text.UnsupportedDsmUnitInstruction, InstructionCharacter.Information);
                    case ErrorState.InstrumentBusy:
                        return new Instruction(Balance.Properties.Text.InstrumentBusyError, Balance.Properties.Text.InstrumentBusyInstruction, InstructionCharacter.Information);
                    default:
                        // NoError, and any error state not listed above, falls through to the text
                        // for the current step.
                        switch (_activity.State)
                        {
                            case SensitivityAdjustmentState.Activated:
                                return new Instruction(Balance.Properties.Text.StartAdjustmentInstruction);
                            case SensitivityAdjustmentState.Started:
                                return new Instruction(Balance.Properties.Text.StartAdjustmentInstruction);
                            case SensitivityAdjustmentState.AwaitingApprovedModeSwitch:
                                return new Instruction(Balance.Properties.Text.AwaitingModeSwitchInstruction);
                            case SensitivityAdjustmentState.TakingMeasurement:
                                return new Instruction(Balance.Properties.Text.TakingMeasurementInstruction);
                            case SensitivityAdjustmentState.UnloadingInternalWeight:
                                return new Instruction(Balance.Properties.Text.UnloadingInternalWeightInstruction);
                            case SensitivityAdjustmentState.LoadingInternalWeight:
                                return new Instruction(Balance.Properties.Text.LoadingInternalWeightInstruction);
                            case SensitivityAdjustmentState.PushInternalWeight:
                                return new Instruction(Balance.Properties.Text.PushInternalWeight);
                            case SensitivityAdjustmentState.LoadExternalWeight:
                                return new Instruction(Balance.Properties.Text.LoadExternalWeightInstruction);
                            case SensitivityAdjustmentState.UnloadExternalWeight:
                                return new Instruction(Balance.Properties.Text.EmptyWeighingPanInstruction);
                            // Finished and ReadyToFinish share the same result texts. Passed is
                            // the only result shown with the Check character, and Canceled tells
                            // the user to click Finish to close.
                            case SensitivityAdjustmentState.Finished:
                            case SensitivityAdjustmentState.ReadyToFinish:
                                switch (Result)
                                {
                                    case ExecutorResult.Passed:
                                        return new Instruction(Balance.Properties.Text.AdjustmentResultPassed, Balance.Properties.Text.FinishAdjustmentInstruction, InstructionCharacter.Check);
                                    case ExecutorResult.Canceled:
                                        return new Instruction(Balance.Properties.Text.AdjustmentResultCancel, Balance.Properties.Text.ClickFinishToCloseTheAdjustment, InstructionCharacter.Information);
                                    case ExecutorResult.Failed:
                                        return new Instruction(Balance.Properties.Text.AdjustmentResultFailed, Balance.Properties.Text.FinishAdjustmentInstruction, InstructionCharacter.Information);
                                    case ExecutorResult.Timeout:
                                        return new Instruction(Balance.Properties.Text.AdjustmentResultTimeout, Balance.Properties.Text.FinishAdjustmentInstruction, InstructionCharacter.Information);
                                    default:
                                        // Any other result in ReadyToFinish or Finished throws
                                        // when the instruction is read.
                                        throw new ArgumentOutOfRangeException();
                                }
                            default:
                                // States without their own text, such as SwitchingMode,
                                // SettingsConfirmed or AwaitingSettingsConfirmation, show an empty
                                // instruction.
                                return new Instruction("");
                        }
                }
            }
        }

        public SensitivityAdjustmentActivityViewModelBase(SensitivityAdjustmentActivityBase activity, IEventNotifier eventNotifier)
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
            _eventNotifier = eventNotifier;

            // Prism's DelegateCommand queries these predicates again only when
            // RaiseCanExecuteChanged is called, which is why the activity change handler raises it
            // for all three commands.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ResetCommand = new DelegateCommand(Reset, CanReset);
            RepeatCommand = new DelegateCommand(Repeat, CanRepeat);

            CancelConfirmationRequest = new InteractionRequest<IConfirmation>();

            // The subscription is made after the commands exist, because the handler raises
            // CanExecuteChanged on them.
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// Each change updates the command enablement and every bound property that depends on it.
        /// </summary>
        protected virtual void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Activity.State))
            {
                ProceedCommand.RaiseCanExecuteChanged();
                ResetCommand.RaiseCanExecuteChanged();
                RepeatCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(MeasurementVisible));
                RaisePropertyChanged(nameof(ResultsVisible));
                RaisePropertyChanged(nameof(ProceedLabel));
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(DisplayResultString));
                RaisePropertyChanged(nameof(HasCorrectionValue));
                // The command property itself is announced as changed as well, so bindings to
                // ResetCommand re-read it in addition to its CanExecuteChanged.
                RaisePropertyChanged(nameof(ResetCommand));
            }

            // ErrorState affects only the commands and the instruction. Visibility, the label and
            // the result properties depend on State, Result or ResultString, so they are not
            // refreshed here.
            if (e.PropertyName == nameof(Activity.ErrorState))
            {
                ProceedCommand.RaiseCanExecuteChanged();
                ResetCommand.RaiseCanExecuteChanged();
                RepeatCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ResetCommand));
            }
        }

        /// <summary>
        /// async void as a command handler: all exceptions are caught here, because unhandled ones
        /// would crash the application.
        /// </summary>
        protected virtual async void Proceed()
        {
            try
            {
                // The return keeps a single click from also reaching the Finish branch, even if
                // the state is ReadyToFinish once StartAsync returns.
                if (_activity.State == SensitivityAdjustmentState.Activated)
                {
                    await _activity.StartAsync();
                    return;
                }

                if (_activity.State == SensitivityAdjustmentState.ReadyToFinish)
                {
                    // Finish throws InvalidOperationException outside ReadyToFinish. The check
                    // above avoids that, and the general catch below logs it if the state changes
                    // in between.
                    _activity.Finish();
                }
            }
            catch (ConnectorException exc)
            {
                // A connection error asks for the connection to be restored; other errors are only
                // logged.
                _eventNotifier.Publish(new ConnectionRequiredEvent());
                Logger.Error(exc);
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
        }

        private void Reset()
        {
            try
            {
                // Asks for confirmation before discarding unsaved data; the reset runs only when
                // the user confirms.
                if (_activity.HasUnsavedData)
                {
                    // HasUnsavedData is false in Finished, AwaitingApprovedModeSwitch and
                    // Activated, so those states reset at once without a dialog.
                    CancelConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.YesNo)
                    {
                        Title = Text.CancelConfirmationTitle,
                        Content = Text.CancelConfirmationMessage,
                    },
                        r =>
                        {
                            if (r.Confirmed)
                            {
                                _activity.Reset();
                                ResetToModelValues();
                            }
                        });
                }
                else
                {
                    _activity.Reset();
                    ResetToModelValues();
                }
            }
            catch (Exception e)
            {
                // This also catches anything the activity's Reset rethrows from cancelling the
                // running adjustment, so the command never lets an exception escape.
                Logger.Error(e);
            }
        }

        private void Repeat()
        {
            // No guard or try block is needed here, because the activity returns without acting
            // outside ReadyToFinish and CanRepeat keeps the command disabled there.
            _activity.Repeat();
        }
    }
}
