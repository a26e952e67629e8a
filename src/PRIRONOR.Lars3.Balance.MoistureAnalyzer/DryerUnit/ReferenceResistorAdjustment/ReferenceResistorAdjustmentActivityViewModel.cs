/*
 * Exposes the reference resistor adjustment activity to its view as bindable properties and two
 * commands. Values are read live from the activity, and a handler on the activity's
 * PropertyChanged re-raises the dependent properties and re-evaluates both commands whenever State
 * or ErrorState change. ProceedCommand starts the activity from Start and otherwise posts a
 * confirmation. ResetCommand asks the activity to reset, after a yes/no confirmation when it has
 * unsaved data. Instruction text favours the current error and otherwise depends on the step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Text = PRIRONOR.Lars3.Properties.Text;
using BalanceText = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.ReferenceResistorAdjustment
{
    public class ReferenceResistorAdjustmentActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();

        private readonly IEventNotifier _eventNotifier;
        private readonly ReferenceResistorAdjustmentActivity _activity;

        public string Name => _activity.Name;

        /// <summary>
        /// Reference and Tolerance come from the activity's constants rather than from an instance.
        /// </summary>
        public decimal Reference => ReferenceResistorAdjustmentActivity.Reference;

        public decimal Reading => _activity.Reading;

        public decimal Difference => _activity.Difference;

        public decimal Tolerance => ReferenceResistorAdjustmentActivity.Tolerance;

        public ExecutorResult Result => _activity.Result;

        public IEnumerable<IChecklistItem> Checklist => _activity.Checklist;

        /// <summary>
        /// Checklist steps show only before measuring begins and while no error is pending, so they
        /// are hidden after a failed cool-down check in AwaitingReferenceResistorCalibration.
        /// </summary>
        public bool StepsVisible => (_activity.State == ResistorAdjustmentState.Start ||
                                     _activity.State == ResistorAdjustmentState.AwaitingReferenceResistorCalibration) &&
                                    _activity.ErrorState == ErrorState.NoError;

        /// <summary>
        /// The measurement panel shows during the measuring states and after a resistor step
        /// succeeds. It also shows after a failed temperature resistor adjustment, so the
        /// out-of-tolerance reading stays visible.
        /// </summary>
        public bool MeasurementVisible => _activity.State == ResistorAdjustmentState.ReferenceResistorCalibrationStarted ||
                                          _activity.State == ResistorAdjustmentState.TemperatureResistorAdjustmentStarted ||
                                          _activity.State == ResistorAdjustmentState.AmbientTemperatureAdjustmentStarted ||
                                          _activity.State == ResistorAdjustmentState.ReferenceResistorCalibrationDone ||
                                          _activity.State == ResistorAdjustmentState.TemperatureResistorAdjustmentDone ||
                                          _activity.ErrorState == ErrorState.TemperatureResistorAdjustmentFailed;

        public DelegateCommand ProceedCommand { get; }
        public DelegateCommand ResetCommand { get; }
        public InteractionRequest<IConfirmation> CancelConfirmationRequest { get; }

        /// <summary>
        /// Confirmation is allowed in the states where the activity waits for the user. The
        /// ErrorState term covers an out-of-tolerance reference reading, where State stays
        /// ReferenceResistorCalibrationStarted.
        /// </summary>
        public bool CanProceed()
        {
            return _activity.State == ResistorAdjustmentState.Start ||
                   _activity.State == ResistorAdjustmentState.AwaitingReferenceResistorCalibration ||
                   _activity.State == ResistorAdjustmentState.AwaitingTemperatureResistorAdjustment ||
                   _activity.State == ResistorAdjustmentState.AwaitingAmbientTemperatureAdjustment ||
                   _activity.State == ResistorAdjustmentState.ReferenceResistorCalibrationDone ||
                   _activity.State == ResistorAdjustmentState.TemperatureResistorAdjustmentDone ||
                   _activity.State == ResistorAdjustmentState.AmbientTemperatureAdjustmentDone ||
                   _activity.ErrorState == ErrorState.ReferenceResistorCalibrationFailed;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, reset is allowed whenever an error is pending,
        /// and otherwise in any state but the four listed. For example, Start with NoError gives
        /// false, while AwaitingReferenceResistorCalibration with DryerUnitNotAmbientTemperature
        /// gives true.
        /// </summary>
        public bool CanReset()
        {
            return _activity.State != ResistorAdjustmentState.Start &&
                   _activity.State != ResistorAdjustmentState.SwitchingMode &&
                   _activity.State != ResistorAdjustmentState.AwaitingModeSwitch &&
                   _activity.State != ResistorAdjustmentState.AwaitingReferenceResistorCalibration ||
                   _activity.ErrorState != ErrorState.NoError;
        }

        /// <summary>
        /// Start labels a click that begins a measurement, Finish labels the two states whose
        /// confirmation leads to Finished, and Next covers everything else, such as
        /// TemperatureResistorAdjustmentDone.
        /// </summary>
        public string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case ResistorAdjustmentState.Start:
                    case ResistorAdjustmentState.AwaitingReferenceResistorCalibration:
                    case ResistorAdjustmentState.AwaitingTemperatureResistorAdjustment:
                    case ResistorAdjustmentState.AwaitingAmbientTemperatureAdjustment:
                        return Text.Start;
                    case ResistorAdjustmentState.AmbientTemperatureAdjustmentDone:
                    case ResistorAdjustmentState.ReferenceResistorCalibrationDone:
                        return Text.Finish;
                    default:
                        return Text.Next;
                }
            }
        }
        /// <summary>
        /// Any error listed here overrides the step text: the cool-down error shows as information,
        /// and the others show as warnings. NoError, NoErrorWithNotice and unlisted errors fall
        /// through to the state-based instruction.
        /// </summary>
        public Instruction Instruction
        {
            get
            {
                switch (_activity.ErrorState)
                {
                    case ErrorState.DryerUnitNotAmbientTemperature:
                        return new Instruction(MoistureAnalyzerText.DryerUnitNotAmbientTemperatureError, InstructionCharacter.Information);
                    case ErrorState.TemperatureKitNotAmbientTemperature:
                        return new Instruction(MoistureAnalyzerText.TemperatureKitNotAmbientTemperatureError, InstructionCharacter.Warning);
                    case ErrorState.NoReferenceResistor:
                        return new Instruction(MoistureAnalyzerText.NoReferenceResistorError, InstructionCharacter.Warning);
                    case ErrorState.NoTemperatureKit:
                        return new Instruction(MoistureAnalyzerText.NoTemperatureKitError, InstructionCharacter.Warning);
                    case ErrorState.ReferenceResistorMounted:
                        return new Instruction(MoistureAnalyzerText.ReferenceResistorMountedError, InstructionCharacter.Warning);
                    case ErrorState.ReferenceResistorCalibrationFailed:
                        return new Instruction(MoistureAnalyzerText.ReferenceResistorCalibrationFailedError, InstructionCharacter.Warning);
                    case ErrorState.TemperatureResistorAdjustmentFailed:
                        return new Instruction(MoistureAnalyzerText.TemperatureResistorAdjustmentFailedError, InstructionCharacter.Warning);
                    case ErrorState.InstrumentBusy:
                        return new Instruction(BalanceText.InstrumentBusyError, BalanceText.InstrumentBusyInstruction, InstructionCharacter.Warning);
                    default:
                        switch (_activity.State)
                        {
                            case ResistorAdjustmentState.Start:
                            case ResistorAdjustmentState.AwaitingReferenceResistorCalibration:
                                return new Instruction(MoistureAnalyzerText.ReferenceResistorCalibrationInstruction);
                            case ResistorAdjustmentState.SwitchingMode:
                                return new Instruction(BalanceText.SwitchingToServiceModeInstruction);
                            case ResistorAdjustmentState.AwaitingModeSwitch:
                                return new Instruction(BalanceText.AwaitingModeSwitchInstruction);
                            case ResistorAdjustmentState.ReferenceResistorCalibrationDone:
                                return new Instruction(MoistureAnalyzerText.ReferenceResistorCalibrationPassed, InstructionCharacter.Success);
                            case ResistorAdjustmentState.AwaitingTemperatureResistorAdjustment:
                                return new Instruction(MoistureAnalyzerText.TemperatureResistorAdjustmentInstruction);
                            case ResistorAdjustmentState.TemperatureResistorAdjustmentDone:
                                return new Instruction(MoistureAnalyzerText.TemperatureResistorAdjustmentSuccess, InstructionCharacter.Success);
                            case ResistorAdjustmentState.AwaitingAmbientTemperatureAdjustment:
                                return new Instruction(MoistureAnalyzerText.AmbientTemperatureAdjustmentInstruction);
                            case ResistorAdjustmentState.AmbientTemperatureAdjustmentDone:
                                return new Instruction(MoistureAnalyzerText.AmbientTemperatureAdjustmentSuccess, InstructionCharacter.Success);
                            // States without their own text, such as the measuring states, show an
                            // empty instruction.
                            default:
                                return new Instruction(string.Empty);
                        }
                }
            }
        }

        /// <summary>
        /// The commands take their can-execute checks from CanProceed and CanReset, and the
        /// subscription to the activity's PropertyChanged keeps the commands and the bound values
        /// current.
        /// </summary>
        public ReferenceResistorAdjustmentActivityViewModel(ReferenceResistorAdjustmentActivity activity,
            IEventNotifier eventNotifier)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (eventNotifier == null) throw new ArgumentNullException(nameof(eventNotifier));

            _activity = activity;
            _eventNotifier = eventNotifier;
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ResetCommand = new DelegateCommand(Reset, CanReset);
            CancelConfirmationRequest = new InteractionRequest<IConfirmation>();
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// Reading and Difference are re-raised here because the activity does not notify them
        /// itself; it stores a new Reading before the state change that triggers this handler.
        /// ProceedLabel depends only on State, so only the State branch refreshes it.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_activity.State))
            {
                ProceedCommand.RaiseCanExecuteChanged();
                ResetCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(StepsVisible));
                RaisePropertyChanged(nameof(MeasurementVisible));
                RaisePropertyChanged(nameof(Reading));
                RaisePropertyChanged(nameof(Difference));
                RaisePropertyChanged(nameof(ProceedLabel));
            }
            if (e.PropertyName == nameof(_activity.ErrorState))
            {
                ProceedCommand.RaiseCanExecuteChanged();
                ResetCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(StepsVisible));
                RaisePropertyChanged(nameof(Reading));
                RaisePropertyChanged(nameof(Difference));
                RaisePropertyChanged(nameof(MeasurementVisible));
            }
        }

        /// <summary>
        /// This async void command handler catches and logs its own exceptions, and a
        /// ConnectorException also publishes ConnectionRequiredEvent. From Start it starts the
        /// activity; otherwise it only posts the confirmation that the activity's loop applies on
        /// its next pass.
        /// </summary>
        private async void Proceed()
        {
            try
            {
                if (_activity.State == ResistorAdjustmentState.Start)
                {
                    await _activity.StartAsync();
                }
                else
                {
                    _activity.Proceed();
                }
            }
            catch (ConnectorException ex)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
                Logger.Error(ex);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// With unsaved data, the reset happens only inside the callback when the user answers yes;
        /// otherwise it happens at once. Exceptions are logged, not rethrown.
        /// </summary>
        private void Reset()
        {
            try
            {
                if (_activity.HasUnsavedData)
                {
                    CancelConfirmationRequest.Raise(
                        new Confirmation(Confirmation.ConfirmationMode.YesNo)
                        {
                            Title = Text.CancelConfirmationTitle,
                            Content = Text.CancelConfirmationMessage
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
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
