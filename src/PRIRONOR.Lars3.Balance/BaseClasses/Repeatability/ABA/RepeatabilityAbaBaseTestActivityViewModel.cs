/*
 * Drives the screen for an ABA repeatability test. It exposes the test settings as text-backed
 * properties and turns the activity's state into enabled commands, measurement visibility and the
 * instruction the user sees. Proceed is the single step-forward action: from the current state it
 * starts the activity, confirms settings, confirms an empty pan, takes the weight or finishes.
 * Undo and Reset move the activity back. Change events from the activity and its settings are
 * relayed as command re-queries and binding notifications, and every settings setter re-queries
 * ProceedCommand.
 */
using Prism.Commands;
using PRIRONOR.Lars3.Balance.Weighing;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Activity;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA
{
    public class RepeatabilityAbaBaseTestActivityViewModel : RepeatabilityBaseTestActivityViewModel
    {
        /// <summary>
        /// Casts the base Activity on each access. The constructor only receives a
        /// RepeatabilityAbaBaseTestActivity and hands it to the base class.
        /// </summary>
        protected RepeatabilityAbaBaseTestActivity RepeatTestActivity
        {
            get { return (RepeatabilityAbaBaseTestActivity)Activity; }
        }

        protected RepeatabilityAbaTestSettings RepeatTestSettings
        {
            get { return RepeatTestActivity.RepAbaTestSettings; }
        }

        public RepeatabilityAbaTestResult RepeatTestResult
        {
            get { return RepeatTestActivity.RepAbaTestResult; }
        }

        public DelegateCommand UndoCommand { get; } 

        /// <summary>
        /// Proceed is enabled only in these five states: start, settings confirmation, empty-pan
        /// confirmation, the second takeover request and ready-to-finish. Even then, neither this
        /// view model nor the activity may report validation errors. The error state must also be
        /// none or instrument busy, so a busy instrument does not block the user.
        /// </summary>
        public override bool CanProceed()
        {
            if ((Activity.State == RepeatabilityState.Initialized) ||
                (Activity.State == RepeatabilityState.AwaitingSettingsConfirmation) ||
                (Activity.State == RepeatabilityState.AwaitingPanEmptyConfirmation) ||
                (Activity.State == RepeatabilityState.AwaitingTestWeightTakeoverRequest2) ||
                (Activity.State == RepeatabilityState.ReadyToFinish)
            )
                return !HasErrors && !Activity.HasErrors &&
                    ((ErrorState == ErrorState.NoError) || (ErrorState == ErrorState.InstrumentBusy));

            return false;
        }

        /// <summary>
        /// Returns false before the test starts and during any of the three mode-switch states;
        /// every other state allows a reset.
        /// </summary>
        public override bool CanReset()
        {
            return (Activity.State != RepeatabilityState.Initialized)
                    && (Activity.State != RepeatabilityState.SwitchingMode)
                    && (Activity.State != RepeatabilityState.SwitchingModeToUser)
                    && (Activity.State != RepeatabilityState.AwaitingApprovedModeSwitch);
        }

        /// <summary>
        /// Undo is refused while settings still await confirmation. In every other state the
        /// activity's own CanUndo decides.
        /// </summary>
        public virtual bool CanUndo()
        {
            return (Activity.State != RepeatabilityState.AwaitingSettingsConfirmation)
                && RepeatTestActivity.CanUndo();
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as (not Initialized and not a
        /// mode-switch or settings-confirmation state) or any error state. So Initialized with
        /// NoError hides the measurements, but Initialized with an error shows them. The early
        /// return above hides them for a finished test with a busy instrument.
        /// </summary>
        public virtual bool MeasurementVisible
        {
            get
            {
                if ((Activity.State == RepeatabilityState.Finished) &&
                    (ErrorState == ErrorState.InstrumentBusy))
                {
                    return false;
                }

                return (Activity.State != RepeatabilityState.Initialized) &&
                       (Activity.State != RepeatabilityState.AwaitingApprovedModeSwitch &&
                        Activity.State != RepeatabilityState.AwaitingSettingsConfirmation) ||
                       ErrorState != ErrorState.NoError;
            }
        }

        public override Instruction Instruction
        {
            get
            {
                // An error instruction takes precedence over every state-specific text.
                Instruction instruction = InstructionErrorState;
                if (instruction != null) return instruction;

                switch (Activity.State)
                {
                    case RepeatabilityState.SwitchingModeToUser:
                        return new Instruction(Text.SwitchingToUserModeInstruction);
                    case RepeatabilityState.ReadyToFinish:
                        // A failed activity result in ReadyToFinish is reported as a zeroing
                        // failure before the test verdict is looked at.
                        if (Activity.Result == ExecutorResult.Failed)
                        {
                            return new Instruction(Text.ZeroingFailed, Text.RemoveCauseAndRestartTest, InstructionCharacter.Error);
                        }
                        switch (RepeatTestResult.TestResult)
                        {
                            case TestResult.Passed:
                                return new Instruction(Text.TestPassedInstruction,
                                    Text.FinishTestInstruction,
                                    InstructionCharacter.Passed);
                            case TestResult.Failed:
                                return new Instruction(Text.TestFailedInstruction,
                                    Text.RepeatTestOrRepairBalanceInstruction,
                                    InstructionCharacter.Error);
                            // An undetermined verdict gets error styling only when the activity
                            // was canceled; otherwise it is a plain finish prompt.
                            case TestResult.Undetermined:
                                if (Activity.Result == ExecutorResult.Canceled)
                                {
                                    return new Instruction(Text.TestCanceledInstruction,
                                        Text.FinishTestInstruction,
                                        InstructionCharacter.Error);
                                }
                                return new Instruction(Text.FinishTestInstruction);
                            default:
                                return new Instruction(Text.TestCanceledInstruction,
                                    Text.FinishTestInstruction,
                                    InstructionCharacter.Error);
                        }
                    case RepeatabilityState.AwaitingTestWeightLoad:
                        // Fills the placement text with the nominal test weight, formatted in the
                        // display unit, and that unit's locale-invariant abbreviation.
                        return new Instruction(
                            string.Format(Text.PlaceTestWeightCenterPan,
                                Activity.RepeatTestSettings.TestWeight.ToString(DisplayUnit, true),
                                UnitMethods.LocaleInvariantAbbreviation(DisplayUnit)),
                            InstructionCharacter.Instrument);
                    case RepeatabilityState.AwaitingTestWeightTakeoverRequest:
                        // Appends the remaining stabilization count in parentheses while it is
                        // positive. For example, a counter of 5 gives the instruction followed by
                        // "(5)"; at 0 or below nothing is added.
                        return new Instruction(Text.WaitingForStabilityInstruction
                            + (RepeatTestActivity.StabilizationTimeCounter > 0
                                ? "(" + RepeatTestActivity.StabilizationTimeCounter.ToString() + ")"
                                : ""),
                            InstructionCharacter.Instrument);
                    case RepeatabilityState.AwaitingTestWeightTakeoverRequest2:
                        return new Instruction(Text.ClickNextToTakeWeightInstruction);
                    case RepeatabilityState.AwaitingTestWeightUnload:
                        return new Instruction(Text.RemoveTestWeightInstruction);
                    case RepeatabilityState.TakingMeasurement:
                        return new Instruction(Text.TakingMeasurementInstruction);
                    default:
                        // Any state not listed, such as Finished or a mode switch, uses the base
                        // class text.
                        return base.Instruction;
                }
            }
        }

        public ObservableCollection<string> CmbNumberOfPreWeighingsItems
        {
            get { return _cmbNumberOfPreWeighingsItems; }
        }

        public ObservableCollection<string> CmbNumberOfMeasurementsItems
        {
            get { return _cmbNumberOfMeasurementsItems; }
        }

        public virtual ObservableCollection<EMethod> CmbMethodSelectionContent
        {
            get { return _cmbMethodSelectionContent; }
        }

        public ObservableCollection<EAutoStart> CmbAutoStartSelectionContent
        {
            get { return _cmbAutoStartSelectionContent; }
        }

        /// <summary>
        /// Stored through GetProperty/SetProperty and linked to the settings in the constructor.
        /// The setter re-queries ProceedCommand because CanProceed depends on HasErrors, which a
        /// bad entry can change. The setters below follow the same pattern.
        /// </summary>
        public string TestWeight
        {
            get { return GetProperty<string>(); }
            set
            {
                SetProperty(value);
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public string ToleranceAba
        {
            get { return GetProperty<string>(); }
            set
            {
                SetProperty(value);
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public EMethod MethodSelection
        {
            get { return GetProperty<EMethod>(); }
            set
            {
                SetProperty(value);
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public EAutoStart AutoStartSelection
        {
            get { return GetProperty<EAutoStart>(); }
            set
            {
                SetProperty(value);
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public string StabilizationTime
        {
            get { return GetProperty<string>(); }
            set
            {
                SetProperty(value);
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Fixed choice lists: 0 to 5 pre-weighings and 2 to 10 measurements, both as strings, ABA
        /// as the only method, and auto start active or inactive.
        /// </summary>
        private ObservableCollection<string> _cmbNumberOfPreWeighingsItems = new ObservableCollection<string>() { "0", "1", "2", "3", "4", "5" };
        private ObservableCollection<string> _cmbNumberOfMeasurementsItems = new ObservableCollection<string>() { "2", "3", "4", "5", "6", "7", "8", "9", "10" };
        private ObservableCollection<EMethod> _cmbMethodSelectionContent = new ObservableCollection<EMethod>() { EMethod.Aba };
        private ObservableCollection<EAutoStart> _cmbAutoStartSelectionContent = new ObservableCollection<EAutoStart>() { EAutoStart.Active, EAutoStart.Inactive };

        public RepeatabilityAbaBaseTestActivityViewModel(RepeatabilityAbaBaseTestActivity activity,
            IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
            // With an unsupported display unit nothing is registered, so the five text properties
            // stay unlinked to the settings. UndoCommand is still created below.
            if (UnitMethods.IsSupported(DisplayUnit))
            {
                // Test weight and tolerance are both parsed from text in the display unit. Only
                // the tolerance is formatted with the extra true flag. A null weight becomes null
                // text.
                RegisterProperty<Weight, string>(Activity.RepeatTestSettings, "TestWeight",
                    str => WeightInputValidation.FromString(str, DisplayUnit),
                    weight => weight?.ToString(DisplayUnit));
                RegisterProperty<Weight, string>(Activity.RepeatTestSettings, "ToleranceAba",
                    str => WeightInputValidation.FromString(str, DisplayUnit),
                    weight => weight?.ToString(DisplayUnit, true));
                RegisterProperty<EMethod>(Activity.RepeatTestSettings, "MethodSelection");
                RegisterProperty<EAutoStart>(Activity.RepeatTestSettings, "AutoStartSelection");
                // Stabilization time is converted from text by the settings' own GetIntFromString
                // and written back with int.ToString.
                RegisterProperty<int, string>(Activity.RepeatTestSettings, "StabilizationTime",
                    i => Activity.RepeatTestSettings.GetIntFromString(i),
                    i => i.ToString());
            }
            UndoCommand = new DelegateCommand(Undo, CanUndo);
        }

        /// <summary>
        /// A State or ErrorState change can alter every command's availability and every
        /// state-dependent binding, so all four commands and all six properties are refreshed
        /// together.
        /// </summary>
        protected override void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "State":
                case "ErrorState":
                    ProceedCommand.RaiseCanExecuteChanged();
                    UndoCommand.RaiseCanExecuteChanged();
                    ResetCommand.RaiseCanExecuteChanged();
                    RepeatCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged("Instruction");
                    RaisePropertyChanged("State");
                    RaisePropertyChanged("ProceedLabel");
                    RaisePropertyChanged("SettingsVisible");
                    RaisePropertyChanged("MeasurementVisible");
                    RaisePropertyChanged("Result");

                    // Requests a connection only when a State change lands on Finished with a
                    // Passed result while the instrument is busy.
                    if (e.PropertyName == "State"
                        && (Activity.State == RepeatabilityState.Finished)
                        && (Activity.Result == ExecutorResult.Passed)
                        && (Activity.ErrorState == ErrorState.InstrumentBusy))
                    {
                        EventNotifier.Publish(new ConnectionRequiredEvent());
                    }
                    break;
                case "Result":
                    RaisePropertyChanged("Result");
                    break;
            }
        }

        /// <summary>
        /// Only StabilizationTime is copied back from the model into the text property; other
        /// settings changes are ignored here.
        /// </summary>
        protected override void _settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "StabilizationTime":
                    StabilizationTime = RepeatTestActivity.RepAbaTestSettings.StabilizationTime.ToString();
                    break;
            }
        }

        /// <summary>
        /// This is async void, so no caller can observe its exceptions. Every failure has to be
        /// caught inside.
        /// </summary>
        protected async override void Proceed()
        {
            try
            {
                if (Activity.State == RepeatabilityState.Initialized)
                {
                    // From Initialized, a failed or canceled start ends silently without logging.
                    try
                    {
                        await Activity.StartAsync();
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
                else if (Activity.State == RepeatabilityState.AwaitingSettingsConfirmation)
                {
                    // When the settings report modifications, ResetToModelValues runs before
                    // ConfirmSettings and the following start.
                    if (Activity.RepeatTestSettings.HasModifications)
                    {
                        ResetToModelValues();
                    }

                    RepeatTestActivity.ConfirmSettings();

                    // Only cancellation is swallowed here; other exceptions reach the outer
                    // handlers below.
                    try
                    {
                        await Activity.StartAsync();
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                }
                else if (Activity.State == RepeatabilityState.AwaitingPanEmptyConfirmation)
                {
                    Activity.ConfirmPanEmpty();
                }
                else if (Activity.State == RepeatabilityState.ReadyToFinish)
                {
                    Activity.Finish();
                }
                else if (Activity.State == RepeatabilityState.AwaitingTestWeightTakeoverRequest
                    || Activity.State == RepeatabilityState.AwaitingTestWeightTakeoverRequest2)
                {
                    // Both takeover states lead to TakeWeight, although CanProceed enables the
                    // command only in the second one.
                    Activity.TakeWeight();
                }
            }
            catch (ConnectorException)
            {
                // A connector failure is turned into a connection request instead of being logged.
                EventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
        }

        private void Undo()
        {
            RepeatTestActivity.Undo();
            // Re-queried right away because undoing can change whether the activity allows a
            // further undo.
            UndoCommand.RaiseCanExecuteChanged();
        }

        protected override void Reset()
        {
            try
            {
                // With unsaved data, the reset happens only inside the confirmation callback and
                // only if the user confirms. Declining leaves the activity and fields untouched.
                if (Activity.HasUnsavedData)
                {
                    CancelConfirmationRequest.Raise(
                        new Confirmation(Confirmation.ConfirmationMode.Cancel)
                        {
                            Title = PRIRONOR.Lars3.Properties.Text.CancelConfirmationTitle,
                            Content = PRIRONOR.Lars3.Properties.Text.CancelConfirmationMessage,
                        },
                        r =>
                        {
                            if (r.Confirmed)
                            {
                                Activity.Reset();
                                ResetToModelValues();
                            }
                        });
                }
                else
                {
                    Activity.Reset();
                    ResetToModelValues();
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
        }

        public override bool SopTestProceduresLinkVisible
        {
            get
            {
                // Shown only if the document is available, under the same key that OpenSop opens.
                return MediaManager.IsDocumentAvailable("MassComparatorSopManufacturerToleranceNumber");
            }
        }

        protected override void OpenSop()
        {
            MediaManager.OpenDocument("MassComparatorSopManufacturerToleranceNumber");
        }
    }
}
