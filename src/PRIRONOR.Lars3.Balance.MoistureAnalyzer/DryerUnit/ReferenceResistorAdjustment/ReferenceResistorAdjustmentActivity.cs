/*
 * Drives a reference resistor check of the dryer unit as a polled state machine and writes the
 * outcome as a record. RunAsync loops every 200 ms and calls RunStateMachine, which reads heater
 * or contact temperatures from the balance and passes them to SetNextStepFromMeasurementResult, or
 * waits for a confirmation that SetNextStepFromUserConfirmation turns into the next state. Proceed
 * and Reset only set a shared volatile request field that the loop picks up on its next pass.
 * Activation must come first: it probes the connection, captures the start-status record parts and
 * switches the balance to service mode before RunAsync begins at Start.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.ReferenceResistorAdjustment
{
    public class ReferenceResistorAdjustmentActivity : StartableActivity
    {
        /// <summary>
        /// Target contact reading in degrees Celsius that the reference resistor should give;
        /// Difference and the tolerance check are measured against it, and the record shows it as
        /// the reference.
        /// </summary>
        public const decimal Reference = 130.45m;
        /// <summary>
        /// Largest allowed absolute deviation from Reference, inclusive, so readings from 130.25 to
        /// 130.65 pass.
        /// </summary>
        public const decimal Tolerance = 0.2m;

        /// <summary>
        /// Pending user request written by Proceed and Reset from the view model and read by the
        /// RunAsync loop; volatile so each poll sees the latest write. RunAsync clears it at start,
        /// and WaitForUserConfirmation clears a consumed Confirm.
        /// </summary>
        private volatile AsyncRequest _asyncRequest;

        private readonly IBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;
        private readonly IRecordService _recordService;

        /// <summary>
        /// Balance status and adjustment status captured during activation, before the run, and
        /// written as the first two parts of the record in CreateRecord.
        /// </summary>
        private NamedRecordPart _startCondition;
        private NamedRecordPart _startAdjustmentCondition;

        public override string Name => MoistureAnalyzerText.ReferenceResistorActivityTitle;

        /// <summary>
        /// Last contact temperature measured in the reference or temperature resistor step; the
        /// ambient step evaluates its reading without storing it here. It raises no change
        /// notification, so the view model refreshes it when State or ErrorState change.
        /// </summary>
        public decimal Reading { get; private set; }

        /// <summary>
        /// Signed deviation, positive when the reading is above Reference; a reading of 130.60
        /// gives 0.15.
        /// </summary>
        public decimal Difference => Reading - Reference;

        /// <summary>
        /// Builds a new array of four fixed items, labelled A) to D), on every access; each pairs a
        /// key with a MoistureAnalyzer-prefixed text key and has no options.
        /// </summary>
        public IEnumerable<IChecklistItem> Checklist => new[]
        {
            new ChecklistItem(
                "A)",
                "EnsureDryerUnitIsCooledDown",
                "MoistureAnalyzer:EnsureDryerUnitIsCooledDown",
                Array.Empty<IChecklistItemOption>(),
                true,
                null),
            new ChecklistItem(
                "B)",
                "EnsureCleanTempCalibKitContacts",
                "MoistureAnalyzer:EnsureCleanTempCalibKitContacts",
                Array.Empty<IChecklistItemOption>(),
                true,
                null),
            new ChecklistItem(
                "C)",
                "InstallReferenceResistor",
                "MoistureAnalyzer:InstallReferenceResistor",
                Array.Empty<IChecklistItemOption>(),
                true,
                null),
            new ChecklistItem(
                "D)",
                "ClickStartCalibration",
                "MoistureAnalyzer:ClickStartCalibration",
                Array.Empty<IChecklistItemOption>(),
                true,
                null)
        };

        private ResistorAdjustmentState _state;

        /// <summary>
        /// Raises PropertyChanged only on a real change; the view model uses it to refresh its
        /// commands and displayed values.
        /// </summary>
        public ResistorAdjustmentState State
        {
            get { return _state; }
            set
            {
                if (value == _state) return;
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        private ErrorState _errorState;

        public ErrorState ErrorState
        {
            get { return _errorState; }
            set
            {
                if (value == _errorState) return;
                _errorState = value;
                RaisePropertyChanged(nameof(ErrorState));
            }
        }

        /// <summary>
        /// Bundles State, ErrorState and Result so a transition can be computed on a copy and
        /// applied at once. The setter assigns State first, so handlers of the State notification
        /// still see the old ErrorState and Result.
        /// </summary>
        public Status StepStatus
        {
            get { return new Status(State, ErrorState, Result); }
            set
            {
                State = value.State;
                ErrorState = value.ErrorState;
                Result = value.Result;
            }
        }

        /// <summary>
        /// Inclusive band around Reference: 130.65 gives a deviation of 0.20 and passes, while
        /// 130.66 fails.
        /// </summary>
        private static bool IsWithinTolerance(decimal temperature)
        {
            return Math.Abs(temperature - Reference) <= Tolerance;
        }

        /// <summary>
        /// The inclusive range of 120 to 140 is taken to mean a reference resistor is on the
        /// contacts; every reading that passes IsWithinTolerance also falls inside it.
        /// </summary>
        private static bool IsReferenceResistorMounted(decimal temperature)
        {
            return temperature >= 120 && temperature <= 140;
        }

        /// <summary>
        /// Readings above 210 are taken to mean no temperature kit is on the contacts.
        /// </summary>
        private static bool IsTemperatureKitNotMounted(decimal temperature)
        {
            return temperature > 210;
        }

        /// <summary>
        /// At or below 50 counts as ambient; both the heater cool-down check and the ambient
        /// adjustment step use this limit.
        /// </summary>
        private static bool IsTemperatureKitAmbientTemperature(decimal temperature)
        {
            return temperature <= 50;
        }

        /// <summary>
        /// Maps one reading onto State, ErrorState and Result according to the current step; any
        /// state other than the three measuring ones is left untouched. Failures move to the
        /// matching Awaiting state, so RunStateMachine then waits for a confirmation.
        /// </summary>
        public void SetNextStepFromMeasurementResult(decimal reading)
        {
            switch (State)
            {
                case ResistorAdjustmentState.ReferenceResistorCalibrationStarted:
                    // Result is not yet Passed, so this reading is the heater temperature from
                    // the cool-down check, not the contact reading. Setting Passed marks the
                    // cool-down check done even when it fails, so the next pass does not repeat
                    // it.
                    if (Result != ExecutorResult.Passed)
                    {
                        // A heater at, say, 80 fails the cool-down check: the step falls back to
                        // waiting with an error, which RunStateMachine sees before it takes the
                        // contact reading.
                        if (!IsTemperatureKitAmbientTemperature(reading))
                        {
                            State = ResistorAdjustmentState.AwaitingReferenceResistorCalibration;
                            ErrorState = ErrorState.DryerUnitNotAmbientTemperature;
                        }
                        Result = ExecutorResult.Passed;
                    }
                    else if (!IsReferenceResistorMounted(reading))
                    {
                        State = ResistorAdjustmentState.AwaitingReferenceResistorCalibration;
                        ErrorState = ErrorState.NoReferenceResistor;
                        Result = ExecutorResult.Failed;
                    }
                    else if (IsWithinTolerance(reading))
                    {
                        // An in-tolerance reading such as 130.50 ends the procedure, because
                        // confirming ReferenceResistorCalibrationDone goes straight to Finished
                        // and skips the adjustment steps.
                        State = ResistorAdjustmentState.ReferenceResistorCalibrationDone;
                        Result = ExecutorResult.NoInfo;
                    }
                    else
                    {
                        // An out-of-tolerance but mounted reading such as 131.00 keeps State at
                        // ReferenceResistorCalibrationStarted, so RunStateMachine stops measuring
                        // on the error and waits for a confirmation, which advances to the next
                        // enum state.
                        ErrorState = ErrorState.ReferenceResistorCalibrationFailed;
                        Result = ExecutorResult.Attention;
                    }
                    break;
                // Re-measures after the temperature resistor adjustment with the same mounted and
                // tolerance checks; an out-of-tolerance reading returns to
                // AwaitingTemperatureResistorAdjustment for another try.
                case ResistorAdjustmentState.TemperatureResistorAdjustmentStarted:
                    if (!IsReferenceResistorMounted(reading))
                    {
                        State = ResistorAdjustmentState.AwaitingTemperatureResistorAdjustment;
                        ErrorState = ErrorState.NoReferenceResistor;
                        Result = ExecutorResult.Failed;
                    }
                    else if (IsWithinTolerance(reading))
                    {
                        State = ResistorAdjustmentState.TemperatureResistorAdjustmentDone;
                        Result = ExecutorResult.NoInfo;
                    }
                    else
                    {
                        State = ResistorAdjustmentState.AwaitingTemperatureResistorAdjustment;
                        ErrorState = ErrorState.TemperatureResistorAdjustmentFailed;
                        Result = ExecutorResult.Attention;
                    }
                    break;
                // The order of the checks matters: a reading of 130 is caught first as a mounted
                // reference resistor, 250 as a missing kit and 25 as a pass, while values such as
                // 80 or 180 mean a kit not yet at ambient temperature.
                case ResistorAdjustmentState.AmbientTemperatureAdjustmentStarted:
                    if (IsReferenceResistorMounted(reading))
                    {
                        State = ResistorAdjustmentState.AwaitingAmbientTemperatureAdjustment;
                        ErrorState = ErrorState.ReferenceResistorMounted;
                        Result = ExecutorResult.Attention;
                    }
                    else if (IsTemperatureKitNotMounted(reading))
                    {
                        State = ResistorAdjustmentState.AwaitingAmbientTemperatureAdjustment;
                        ErrorState = ErrorState.NoTemperatureKit;
                        Result = ExecutorResult.Attention;
                    }
                    else if (IsTemperatureKitAmbientTemperature(reading))
                    {
                        State = ResistorAdjustmentState.AmbientTemperatureAdjustmentDone;
                        ErrorState = ErrorState.NoErrorWithNotice;
                        Result = ExecutorResult.NoInfo;
                    }
                    else
                    {
                        State = ResistorAdjustmentState.AwaitingAmbientTemperatureAdjustment;
                        ErrorState = ErrorState.TemperatureKitNotAmbientTemperature;
                        Result = ExecutorResult.Attention;
                    }
                    break;
            }
        }

        /// <summary>
        /// Computes the transition for a confirmed step on a copy of StepStatus and applies it in
        /// one assignment at the end. The listed waiting and done states advance to the enum member
        /// one higher, so this depends on the declaration order of ResistorAdjustmentState. The two
        /// final done states go to Finished, and any other state is written back unchanged.
        /// </summary>
        public void SetNextStepFromUserConfirmation()
        {
            Status status = StepStatus;
            switch (State)
            {
                case ResistorAdjustmentState.AwaitingReferenceResistorCalibration:
                case ResistorAdjustmentState.ReferenceResistorCalibrationStarted:
                case ResistorAdjustmentState.AwaitingTemperatureResistorAdjustment:
                case ResistorAdjustmentState.TemperatureResistorAdjustmentDone:
                case ResistorAdjustmentState.AwaitingAmbientTemperatureAdjustment:
                    status.State++;
                    // ErrorState is kept when leaving TemperatureResistorAdjustmentDone and
                    // cleared for every other listed state.
                    if (State != ResistorAdjustmentState.TemperatureResistorAdjustmentDone)
                    {
                        status.ErrorState = ErrorState.NoError;
                    }
                    // Confirming out of AwaitingReferenceResistorCalibration resets Result to Failed
                    // so the cool-down check runs again. After a cool-down failure, Passed is
                    // kept, which skips the repeated heater check.
                    if (State == ResistorAdjustmentState.AwaitingReferenceResistorCalibration &&
                        ErrorState != ErrorState.DryerUnitNotAmbientTemperature)
                    {
                        status.Result = ExecutorResult.Failed;
                    }
                    break;
                case ResistorAdjustmentState.AmbientTemperatureAdjustmentDone:
                case ResistorAdjustmentState.ReferenceResistorCalibrationDone:
                    status.State = ResistorAdjustmentState.Finished;
                    break;
            }
            StepStatus = status;
        }

        /// <summary>
        /// Polled on each loop pass. It does nothing until Proceed has set Confirm, then applies
        /// one transition and clears the request, so a single click advances exactly once.
        /// </summary>
        private void WaitForUserConfirmation()
        {
            if (_asyncRequest != AsyncRequest.Confirm) return;
            SetNextStepFromUserConfirmation();
            _asyncRequest = AsyncRequest.None;
        }

        public ReferenceResistorAdjustmentActivity(IBalance balance, IBalanceModeManager balanceModeManager, IRecordService recordService)
        {
            if (balance == null) throw new ArgumentNullException(nameof(balance));
            if (balanceModeManager == null) throw new ArgumentNullException(nameof(balanceModeManager));
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));

            _balance = balance;
            _balanceModeManager = balanceModeManager;
            _recordService = recordService;
        }

        /// <summary>
        /// A balance mode query serves as a connection probe whose result is discarded, and a
        /// ConnectorException becomes ConnectionRequiredException. The start-status record parts
        /// are captured here so CreateRecord can use them later.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _balance.GetBalanceModeAsync(cancellationToken);
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            await StatusStartRecord(cancellationToken);
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Switches the balance to service mode, mapping the mode manager's progress to Start on
        /// success and AwaitingModeSwitch otherwise. Cancellation ends the activity as Timeout
        /// without calling the base method; after a normal return State is set to Start whatever
        /// the last callback reported.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _balanceModeManager.EnsureModeAsync(
                    BalanceMode.Service,
                    state => { State = state == BalanceModeManagerState.Success ? ResistorAdjustmentState.Start : ResistorAdjustmentState.AwaitingModeSwitch; },
                    cancellationToken);
            }
            catch (OperationCanceledException)
            {
                Result = ExecutorResult.Timeout;
                State = ResistorAdjustmentState.Finished;
                return;
            }

            State = ResistorAdjustmentState.Start;
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // Result starts as Failed so that in ReferenceResistorCalibrationStarted the first
            // reading taken is the heater cool-down check.
            _asyncRequest = AsyncRequest.None;
            Result = ExecutorResult.Failed;
            ErrorState = ErrorState.NoError;
            try
            {
                // Runs until a step reaches Finished or Reset is requested; the 200 ms pause also
                // lets cancellation surface between steps.
                while (State != ResistorAdjustmentState.Finished && _asyncRequest != AsyncRequest.Reset)
                {
                    await RunStateMachine(cancellationToken);
                    await Task.Delay(200, cancellationToken);
                }
                // Reset returns to Start with the initial Result and ErrorState. State is then not
                // Finished, so no record is written and Completed is not raised; the request stays
                // Reset until the next RunAsync clears it.
                if (_asyncRequest == AsyncRequest.Reset)
                {
                    State = ResistorAdjustmentState.Start;
                    ErrorState = ErrorState.NoError;
                    Result = ExecutorResult.Failed;
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation of this run's token counts as a timeout. An
                // OperationCanceledException from another token is absorbed, and the method then
                // returns below unless State is already Finished.
                if (cancellationToken.IsCancellationRequested)
                {
                    Result = ExecutorResult.Timeout;
                    State = ResistorAdjustmentState.Finished;
                }
            }
            catch (Exception)
            {
                // Any other failure, including an InvalidCastException from the Balance casts,
                // puts the activity back at Start unless the run was cancelled, and the exception
                // then propagates.
                if (cancellationToken.IsCancellationRequested)
                {
                    Result = ExecutorResult.Timeout;
                    State = ResistorAdjustmentState.Finished;
                }
                else
                {
                    State = ResistorAdjustmentState.Start;
                }
                throw;
            }
            // Only a finished run completes: a timeout raises Completed without a record, and
            // every other result is recorded first.
            if (State != ResistorAdjustmentState.Finished) return;
            if (Result != ExecutorResult.Timeout)
            {
                CreateRecord();
            }
            RaiseCompleted();
        }

        /// <summary>
        /// Runs one pass of the state machine per loop iteration: measuring states read from the
        /// balance, and waiting and done states only check for a confirmation. SwitchingMode and
        /// AwaitingModeSwitch have no case and do nothing.
        /// </summary>
        private async Task RunStateMachine(CancellationToken cancellationToken)
        {
            switch (State)
            {
                case ResistorAdjustmentState.Start:
                    // Start moves straight to the first measurement; because RunAsync set Result
                    // to Failed, the next pass begins with the heater cool-down check.
                    State = ResistorAdjustmentState.ReferenceResistorCalibrationStarted;
                    break;
                case ResistorAdjustmentState.AwaitingReferenceResistorCalibration:
                case ResistorAdjustmentState.AwaitingTemperatureResistorAdjustment:
                case ResistorAdjustmentState.TemperatureResistorAdjustmentDone:
                case ResistorAdjustmentState.AwaitingAmbientTemperatureAdjustment:
                case ResistorAdjustmentState.AmbientTemperatureAdjustmentDone:
                case ResistorAdjustmentState.ReferenceResistorCalibrationDone:
                    WaitForUserConfirmation();
                    break;
                case ResistorAdjustmentState.ReferenceResistorCalibrationStarted:
                    // With an error pending in this state, the step waits for a confirmation
                    // instead of measuring again, for example after an out-of-tolerance contact
                    // reading.
                    if (ErrorState == ErrorState.NoError)
                    {
                        if (Result != ExecutorResult.Passed)
                        {
                            // The casts require _balance to be the concrete Balance type, which
                            // supplies the heater and contact readings.
                            SetNextStepFromMeasurementResult(await ((Balance)_balance).GetHeatingUnitTemperature(cancellationToken));
                        }
                        // Checked again because the heater reading may have set
                        // DryerUnitNotAmbientTemperature and moved to waiting, in which case no
                        // contact reading is taken.
                        if (ErrorState == ErrorState.NoError)
                        {
                            // Reading is stored before the transition so the State or ErrorState
                            // notification it triggers already shows the new value.
                            Reading = await ((Balance)_balance).GetElectricContactsTemperature(cancellationToken);
                            SetNextStepFromMeasurementResult(Reading);
                        }
                    }
                    else
                    {
                        WaitForUserConfirmation();
                    }
                    break;
                case ResistorAdjustmentState.TemperatureResistorAdjustmentStarted:
                    Reading = await ((Balance)_balance).GetElectricContactsTemperature(cancellationToken);
                    SetNextStepFromMeasurementResult(Reading);
                    break;
                case ResistorAdjustmentState.AmbientTemperatureAdjustmentStarted:
                    // The ambient reading goes straight to the transition and is not stored in
                    // Reading, so the record keeps the last resistor reading.
                    var reading = await ((Balance)_balance).GetElectricContactsTemperature(cancellationToken);
                    SetNextStepFromMeasurementResult(reading);
                    break;
            }
        }

        /// <summary>
        /// Only records the request; the running loop applies it through WaitForUserConfirmation on
        /// its next pass.
        /// </summary>
        public void Proceed()
        {
            _asyncRequest = AsyncRequest.Confirm;
        }

        /// <summary>
        /// Only records the request; RunAsync sees it at its next loop check, leaves the loop and
        /// restores the start values.
        /// </summary>
        public void Reset()
        {
            _asyncRequest = AsyncRequest.Reset;
        }

        private async Task StatusStartRecord(CancellationToken cancellationToken)
        {
            _startCondition = await RecordHelper.GetBalanceStatusAtStartAsync(_balance, cancellationToken);
            _startAdjustmentCondition = await RecordHelper.GetAdjustmentStatusAtStartAsync(_balance, cancellationToken);
        }
        private void CreateRecord()
        {
            // The record is named by the activity's full type name and starts with the parts
            // captured during activation, so OnActivateAsync must have run first.
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(_startCondition);
            _recordService.AppendPart(_startAdjustmentCondition);
            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new Title { Key = "Balance:OverallResultsTitle"});
            // Reference and Tolerance use default decimal formatting, giving 130.45 and ±0.2,
            // while Reading and Difference are fixed to four decimals, such as 130.6000 and
            // 0.1500; all of them use the current culture's separators.
            formattedResult.AppendParameter(new TranslatableParameter
            {
            Key ="Osmanthus:Reference", 
                 Value = Reference + " " + Text.CentigradeSymbol
            });
            formattedResult.AppendParameter(new TranslatableParameter
            {
                Key = "Balance:Reading",
                Value = Reading.ToString("0.0000", CultureInfo.CurrentCulture) + " " + Text.CentigradeSymbol
            });
            formattedResult.AppendParameter(new TranslatableParameter
            {
                Key = "Balance:Difference",
                Value = Difference.ToString("0.0000", CultureInfo.CurrentCulture) + " " + Text.CentigradeSymbol
            });
            formattedResult.AppendParameter(new TranslatableParameter
            {
                Key = "Balance:Tolerance",
                Value = "±" + Tolerance + " " + Text.CentigradeSymbol
            });
            // Result is shown as a translatable key derived from the final ExecutorResult.
            formattedResult.AppendParameter(new TranslatableParameter
            {
                Key = "Balance:Result",
                Value = EnumToTranslatableKey.GetKey(Result)
            });
            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord(null);
        }
    }
}
