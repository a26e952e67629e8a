/*
 * Runs a differential linearity test on a balance as a polled state machine. Each call to
 * RunStateMachine takes the pending user request, reads one weight sample and checks its unit, its
 * load range and whether it lies in the window around GetTargetWeight. It then moves State one
 * step. Readings go into a LinearityDifferentialTestResult, and the StepState of its current
 * measurement (None, then InProgress) selects the preload or test-weight branch of RecordWeight
 * and of the GetNext helpers. Taring after each preload makes the next target relative to
 * CurrentTareValue, and Undo removes one reading and rebuilds that tare.
 */
using PRIRONOR.Lars3.Balance.Weighing;
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Balance.Specification;


namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Differential
{
    public abstract class LinearityDifferentialBaseTestActivity : LinearityBaseTestActivity
    {
        public override string Name => Text.LinearityDifferentialTestTitle;

        /// <summary>
        /// Created on first access and shared with the base class through LTestResult; several
        /// members here cast it to LinearityDifferentialTestResult, so any override must keep that
        /// type.
        /// </summary>
        public override ILinearityTestResult LinTestResult => LTestResult ?? ( LTestResult = new LinearityDifferentialTestResult() );
        
        /// <summary>
        /// Load added per step; GetTargetWeight subtracts CurrentTareValue from it to place the
        /// acceptance window.
        /// </summary>
        public virtual Weight PreloadStepWeight => ((LinearityDifferentialTestResult) LinTestResult).PreloadStepWeight;

        /// <summary>
        /// Tare this activity believes is on the balance: reset when settings are confirmed, read
        /// back after each preload tare, and rebuilt from finished test weights by UndoTare.
        /// </summary>
        protected Weight CurrentTareValue { get; set; } = Weight.Zero;
        /// <summary>
        /// When a derived class returns true, the load cell temperature is read on each pass and
        /// handed to RunStateMachineSupplementaryTask.
        /// </summary>
        protected virtual bool GetCellTemperature => false;

        /// <summary>
        /// Filled from the balance once settings are confirmed, before the record is initialised.
        /// </summary>
        protected Unit HostUnit { get; set; } = Unit.Gram;

        private IBalance _balance;

        public LinearityDifferentialBaseTestActivity(PRIRONOR.Lars3.Record.IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceModeManager, core, weightProvider, testSpecificationProvider)
        {
            _balance = balance;
        }

        private bool isLftBalance;

        /// <summary>
        /// Set in OnActivateAsync to the inverse of IsApprovedModel and raises a change
        /// notification on every assignment.
        /// </summary>
        public bool IsNotLftBalance
        {
            get => isLftBalance;
            set
            {
                isLftBalance = value;
                RaisePropertyChanged(nameof(IsNotLftBalance));
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            var isApproved = await _balance.IsApprovedModel(cancellationToken);
            IsNotLftBalance = !isApproved;
        }

        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            // The request is taken and cleared at once, so it is acted on in this pass only; a
            // request that does not match the current state is dropped.
            var req = AsyncReq;
            AsyncReq = AsyncRequest.None;

            // Undo runs before the weight is read, so the state and tare it restores are judged
            // against this pass's sample.
            if (req == AsyncRequest.Undo)
            {
                await UndoTask(cancellationToken);
            }

            var currentWeightSample = await GetCurrentWeight(cancellationToken);
            bool isInTargetLoadRange = false;
            decimal? currentCellTemperature = null;

            // No weight checks in these two states: ErrorState keeps its last value and
            // isInTargetLoadRange stays false.
            if (State != LinearityTestState.ReadyToFinish && State != LinearityTestState.SettingsConfirmed)
            {
                if (GetCellTemperature)
                {
                    // If this call throws NullReferenceException, the temperature stays null for
                    // this pass and the test carries on.
                    try
                    {
                        currentCellTemperature = await Balance.GetLoadCellTemperature(cancellationToken);
                    }
                    catch (NullReferenceException)
                    {

                    }
                }

                // A sample with Unit.None carries no unit and is accepted; any other unit must
                // equal the configured measurement unit.
                if (currentWeightSample.DisplayUnit != Unit.None && currentWeightSample.DisplayUnit != Settings.MeasurementUnit)
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                }
                else if ((currentWeightSample.Reading == null || currentWeightSample.LoadRange != LoadRange.Normal) && State != LinearityTestState.SwitchingMode)
                {
                    // A missing reading or a load range other than Normal is an error, except
                    // while the balance mode is being switched.
                    ErrorState = ErrorState.NoValidWeight;
                }
                else
                {
                    ErrorState = ErrorState.NoError;
                    if (currentWeightSample.Reading != null)
                    {
                        Weight distanceCenterToCurrentWeight = GetTargetWeight();
                        // Window check: the centre comes from GetTargetWeight and the width
                        // argument is TestWeight in grams times DeflectionFactor, e.g. 200 g ×
                        // 0.05 gives 10 g.
                        isInTargetLoadRange = currentWeightSample.Reading.IsInRange(distanceCenterToCurrentWeight, new Weight(Settings.TestWeight.Gram * DeflectionFactor));
                    }
                }
            }

            switch (State)
            {
                case LinearityTestState.SettingsConfirmed:
                    if (req == AsyncRequest.ConfirmSettings)
                    {
                        // Starting the test clears all earlier measurements with the confirmed
                        // capacity, test weight, tolerance and unit.
                        LTestResult.Reset(Settings.MaxCapacity, Settings.TestWeight, Settings.Tolerance, Settings.MeasurementUnit);

                        // A fresh result has no preloads, so the tracked tare must restart at zero
                        // to keep GetTargetWeight centred on the empty pan.
                        CurrentTareValue = Weight.Zero;

                        try
                        {
                            // The callback shows SwitchingMode while the mode change has not
                            // succeeded and the pan-empty prompt once it has.
                            await BalanceModeManager.EnsureModeAsync(BalanceMode.User, state => State = state == BalanceModeManagerState.Success
                                ? LinearityTestState.AwaitingPanEmptyConfirmation
                                : LinearityTestState.SwitchingMode, cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            // A cancelled mode switch leaves without reading the host unit or
                            // initialising the record, so the test cannot reach the pan-empty step
                            // this way.
                            break;
                        }

                        HostUnit = await Balance.GetHostUnitAsync(cancellationToken);
                        await InitializeRecord(cancellationToken);
                        // Set again after the awaits so the state is right even if the mode
                        // callback reported otherwise.
                        State = LinearityTestState.AwaitingPanEmptyConfirmation;
                    }
                    break;

                case LinearityTestState.AwaitingPanEmptyConfirmation:
                    if (req == AsyncRequest.ConfirmPanEmpty)
                    {
                        try
                        {
                            // The linked source is stored in SubTaskCancellationToken because the
                            // tare helpers read that property; cancelling the outer token cancels
                            // it too, and it is disposed when the block ends.
                            using (SubTaskCancellationToken = new CancellationTokenSource())
                            using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                            {
                                State = LinearityTestState.Zeroing;
                                // After zeroing, the supplementary task runs at once with State
                                // Zeroing, which moves to AwaitingEmptyStability in this same
                                // pass.
                                await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);
                                await RunStateMachineSupplementaryTask(State, currentWeightSample, currentCellTemperature, isInTargetLoadRange, req, cancellationToken);
                            }
                        }
                        catch (ConnectorException)
                        {
                            // A connector failure ends the test as cancelled and is rethrown;
                            // timeouts and cancellations below end it the same way but are
                            // absorbed here.
                            Result = ExecutorResult.Canceled;
                            State = LinearityTestState.ReadyToFinish;
                            throw;
                        }
                        catch (TimeoutException)
                        {
                            Result = ExecutorResult.Canceled;
                            State = LinearityTestState.ReadyToFinish;
                        }
                        catch (OperationCanceledException)
                        {
                            Result = ExecutorResult.Canceled;
                            State = LinearityTestState.ReadyToFinish;
                        }
                    }
                    break;

                case LinearityTestState.ReadyToFinish:
                    if (req == AsyncRequest.Finish)
                    {
                        // The record is written before Finished is set, so a failure in
                        // CreateRecord leaves the activity in ReadyToFinish.
                        await CreateRecord(cancellationToken);
                        State = LinearityTestState.Finished;
                    }
                    break;
                default:
                    // Every other state goes to the virtual supplementary task, where derived
                    // classes can change the transitions.
                    await RunStateMachineSupplementaryTask(State, currentWeightSample, currentCellTemperature, isInTargetLoadRange, req, cancellationToken);
                    break;
            }
        }

        /// <summary>
        /// Per-state transitions after zeroing. Loading prompts wait for the reading to enter the
        /// window, takeover states wait for a TakeWeight request, and stability states wait for a
        /// stable reading in the window. Leaving the window sends the user back to the matching
        /// load prompt.
        /// </summary>
        protected virtual async Task RunStateMachineSupplementaryTask(LinearityTestState state, IWeightSample currentWeightSample, decimal? temperature, bool isInTargetLoadRange, AsyncRequest asyncRequest, CancellationToken cancellationToken)
        {
            switch (state)
            {
                case LinearityTestState.Zeroing:
                    // Zeroing needs no wait; the next pass already checks the empty pan.
                    State = LinearityTestState.AwaitingEmptyStability;
                    break;

                case LinearityTestState.AwaitingEmptyStability:
                    // The empty pan is expected at the target; a reading outside the window asks
                    // the user to unload or load instead.
                    if (!isInTargetLoadRange)
                    {
                        State = GetNextLoadState();
                    }
                    else if (currentWeightSample.IsStable)
                    {
                        // With StepState None this stores the empty reading as the preload, which
                        // moves the measurement to InProgress, so the next prompt is for the test
                        // weight.
                        RecordWeight(currentWeightSample);
                        State = LinearityTestState.AwaitingTestWeightLoad;
                    }
                    break;

                case LinearityTestState.AwaitingTestWeightLoad:
                case LinearityTestState.AwaitingPreload:
                    if (isInTargetLoadRange)
                    {
                        // Once the load is in the window, the user must confirm takeover; the
                        // helper picks the empty, preload or test-weight variant from StepState.
                        State = GetNextAwaitWeightTakeOverState();
                    }
                    break;
                // After a test weight is recorded, this waits until the load leaves the window,
                // i.e. the user has changed it, before prompting for the next load.
                case LinearityTestState.AwaitingPreloadMove:
                    if (!isInTargetLoadRange)
                    {
                        State = GetNextLoadState();
                    }
                    break;

                case LinearityTestState.AwaitingTestWeightTakeoverRequest:
                case LinearityTestState.AwaitingPreloadWeightTakeoverRequest:
                    if (!isInTargetLoadRange)
                    {
                        State = GetNextLoadState();
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        // Takeover is only accepted while the load is still in the window;
                        // stability is then awaited in the matching state.
                        State = GetNextAwaitingLoadStability();
                    }
                    break;

                case LinearityTestState.AwaitingEmptyTakeoverRequest:
                    if (!isInTargetLoadRange)
                    {
                        State = LinearityTestState.AwaitingUnload;
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        if (currentWeightSample.IsStable)
                        {
                            // A stable reading is recorded at once when takeover is requested; an
                            // unstable one falls back to waiting for stability.
                            RecordWeight(currentWeightSample);
                            State = LinearityTestState.AwaitingTestWeightLoad;
                        }
                        else
                        {
                            State = LinearityTestState.AwaitingEmptyStability;
                        }
                    }
                    break;

                case LinearityTestState.AwaitingUnload:
                    if (isInTargetLoadRange)
                    {
                        // Here the window is the empty or preload target, so entering it means the
                        // load has been set up as required.
                        State = GetNextAwaitingLoadStability();
                    }
                    break;

                case LinearityTestState.AwaitingPreloadStability:
                    if (isInTargetLoadRange && currentWeightSample.IsStable)
                    {
                        try
                        {
                            using (SubTaskCancellationToken = new CancellationTokenSource())
                            using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                            {
                                // The preload is tared away so the test weight is read alone; the
                                // tare value is read back because GetTargetWeight needs it.
                                await TareAsync(SubTaskCancellationToken.Token);
                                CurrentTareValue = await GetTareValueAsync(SubTaskCancellationToken.Token);
                            }
                        }
                        catch (ConnectorException)
                        {
                            Result = ExecutorResult.Canceled;
                            State = LinearityTestState.ReadyToFinish;
                            throw;
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation here is reported as a failed tare and ends the test;
                            // unlike the zeroing step, it is rethrown.
                            ErrorState = ErrorState.TareFailed;
                            Result = ExecutorResult.Canceled;
                            State = LinearityTestState.ReadyToFinish;
                            throw;
                        }

                        // The post-tare reading is recorded on the next pass, with a new sample
                        // taken after taring.
                        State = LinearityTestState.TareAfterPreload;
                    }
                    break;

                case LinearityTestState.TareAfterPreload:
                    // StepState is still None, so this stores the post-tare reading as the preload
                    // and makes the step InProgress.
                    RecordWeight(currentWeightSample);
                    LTestResult.SetWeightRange();
                    // With the step InProgress, this always goes to AwaitingTestWeightLoad.
                    State = GetNextLoadState();
                    break;

                case LinearityTestState.AwaitingTestWeightLoadStability:
                    if (isInTargetLoadRange && currentWeightSample.IsStable)
                    {
                        RecordWeight(currentWeightSample);
                        // More steps to do means the user must first move the load, which
                        // AwaitingPreloadMove detects by the reading leaving the window.
                        if (!LTestResult.IsMeasurementFinished())
                        {
                            State = LinearityTestState.AwaitingPreloadMove;
                        }
                        else
                        {
                            Result = GetExecutorResult(LTestResult.TestResult);
                            State = LinearityTestState.ReadyToFinish;
                        }
                    }
                    break;
            }   
        }

        /// <summary>
        /// The tare hooks use SubTaskCancellationToken, not their parameter, so they must be called
        /// inside a block that has just set that property.
        /// </summary>
        protected virtual async Task TareAsync(CancellationToken cancellationToken)
        {
            await Balance.TareAsync(SubTaskCancellationToken.Token);
        }

        protected virtual async Task<Weight> GetTareValueAsync(CancellationToken cancellationToken)
        {
            return await Balance.GetTareValueAsync(cancellationToken);
        }

        protected virtual async Task ClearTareAsync(CancellationToken cancellationToken)
        {
            await Balance.ClearTareAsync(SubTaskCancellationToken.Token);
        }

        protected virtual async Task SetTareValueAsync(CancellationToken cancellationToken, Weight tareWeight)
        {
            await Balance.SetTareValueAsync(SubTaskCancellationToken.Token, tareWeight);
        }

        /// <summary>
        /// Passed and InTolerance give Passed, Failed and OutOfTolerance give Failed, and any other
        /// value gives NotAvailable.
        /// </summary>
        protected ExecutorResult GetExecutorResult(TestResult testResult)
        {
            ExecutorResult executorResult = ExecutorResult.NotAvailable;

            switch (testResult)
            {
                case TestResult.Passed:
                    executorResult = ExecutorResult.Passed;
                    break;

                case TestResult.Failed:
                    executorResult = ExecutorResult.Failed;
                    break;

                case TestResult.InTolerance:
                    executorResult = ExecutorResult.Passed;
                    break;

                case TestResult.OutOfTolerance:
                    executorResult = ExecutorResult.Failed;
                    break;
            }

            return executorResult;
        }

        /// <summary>
        /// Undo is offered only after settings are confirmed and once at least one preload weight
        /// has been counted.
        /// </summary>
        public override bool CanUndo()
        {
            if (State == LinearityTestState.AwaitingSettingsConfirmation)
            {
                return false;
            }

            return ((LinearityDifferentialTestResult)LinTestResult).PreloadWeightCount > 0;
        }

        /// <summary>
        /// Writes one header of six keys and one row per measurement, in the same column order; a
        /// missing timestamp prints as Text.NA, otherwise the general date/time format "G" is used.
        /// </summary>
        protected override void AppendMeasurementTable(PRIRONOR.Lars3.Record.FormattedResult result)
        {
            result.AppendTableHeader(new PRIRONOR.Lars3.Record.TableHeaderLinDiff
            {
                Keys = new[]
                {
                "Balance:Nr",
                "Balance:PreloadStep",
                "Balance:Preloadreading",
                "Balance:Testweightreading",
                "Balance:Deviation",
                "Balance:Timestamp"
            }
            });

            foreach (var meas in LinTestResult.TestMeasurements)
            {
                var lfttestMeas = (LinearityDifferentialTestMeasurement)meas;
                var timestampValue = meas.Timestamp?.ToString("G") ?? Text.NA;

                result.AppendTableRow(new PRIRONOR.Lars3.Record.TableRowLinDiff
                {
                    Values = new[]
                    {
                    meas.Number.ToString(),
                    FormatWeight(lfttestMeas.PreLoadStepWeight),
                    FormatWeight(lfttestMeas.PreLoadWeight),
                    FormatWeight(lfttestMeas.TestWeight),
                    FormatWeight(lfttestMeas.DeviationAbs),
                    timestampValue
                }
                });
            }
        }

        /// <summary>
        /// Removes the last reading, clears the verdict and chooses where to resume. If the current
        /// measurement still has its preload, only the test weight was removed, so the test weight
        /// is asked for again. With no preload, it restarts at Zeroing when no measurement is
        /// finished, otherwise at AwaitingPreload.
        /// </summary>
        protected virtual async Task UndoTask(CancellationToken cancellationToken)
        {
            LTestResult.Undo();
            Result = ExecutorResult.NotAvailable;

            State = ((LinearityDifferentialTestMeasurement)LTestResult.CurrentMeasurement).PreLoadWeight == null
                ? LTestResult.CountMeasurementFinished() == 0 ? LinearityTestState.Zeroing : LinearityTestState.AwaitingPreload
                : LinearityTestState.AwaitingTestWeightTakeoverRequest;

            try
            {
                using (SubTaskCancellationToken = new CancellationTokenSource())
                using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                {
                    // The tare is rebuilt only after State is set, because UndoTare acts only when
                    // the new state is AwaitingPreload.
                    await UndoTare(cancellationToken);
                }
            }
            catch (ConnectorException)
            {
                Result = ExecutorResult.Canceled;
                State = LinearityTestState.ReadyToFinish;
                throw;
            }
            catch (OperationCanceledException)
            {
                ErrorState = ErrorState.TareFailed;
                Result = ExecutorResult.Canceled;
                State = LinearityTestState.ReadyToFinish;
                throw;
            }
        }

        /// <summary>
        /// Restores the tare the balance would have when the undone preload was first awaited.
        /// </summary>
        private async Task UndoTare(CancellationToken cancellationToken)
        {
            if (State == LinearityTestState.AwaitingPreload)
            {
                // measurements does not containing counting the current measurement
                // needed tare is counted without current measurement
                // minus one due to undo
                int neededTaresCount = LTestResult.CountMeasurementFinished() - 1;

                // Example: 3 finished measurements give 2 needed tares, so the tare is set to the
                // first two test weights, e.g. 100 g + 100 g = 200 g.
                if (neededTaresCount > 0)
                {
                    decimal tareValueGram = 0;
                    for (int i = 0; i < neededTaresCount; i++)
                    {
                        tareValueGram += LTestResult.TestMeasurements[i].TestWeight.Gram;
                    }
                    var tareWeight = new Weight(tareValueGram);
                    try
                    {
                        await SetTareValueAsync(cancellationToken, tareWeight);
                        CurrentTareValue = tareWeight;
                    }
                    catch (Exception e)
                    {
                        // The failure is logged and rethrown, so CurrentTareValue keeps its old
                        // value.
                        new PRIRONOR.Lars3.Logging.Logger().Error(e.Message);
                        throw;
                    }
                }
                else
                {
                    // With no earlier step left, the balance goes back to no tare and the target
                    // window to the plain preload step.
                    await ClearTareAsync(SubTaskCancellationToken.Token);
                    CurrentTareValue = Weight.Zero;
                }
            }
        }

        /// <summary>
        /// Centre of the acceptance window used in RunStateMachine. On the first empty reading it
        /// is zero. While awaiting a later preload it is PreloadStepWeight minus the current tare.
        /// While awaiting a test weight, WeightRange is added. Example: 100 g step, 100 g tare and
        /// 50 g range give 0 g for the preload and 50 g for the test weight.
        /// </summary>
        protected virtual Weight GetTargetWeight()
        {
            Weight distanceCenterToCurrentWeight = Weight.Zero;

            try
            {
                if (LTestResult.CountMeasurementFinished() > 0 && LTestResult.CurrentMeasurement?.StepState == EnumStepState.None)
                {
                    // The current tare is the load that the tare took off the reading.
                    Weight currentLoadWeight = CurrentTareValue;
                    distanceCenterToCurrentWeight = new Weight(PreloadStepWeight.Gram - currentLoadWeight.Gram);
                }
                else if (LTestResult.CurrentMeasurement?.StepState == EnumStepState.InProgress)
                {
                    Weight currentLoadWeight = CurrentTareValue;
                    distanceCenterToCurrentWeight = new Weight(PreloadStepWeight.Gram - currentLoadWeight.Gram + LTestResult.WeightRange.Gram);
                }
            }
            catch
            {
                // Any exception from reading the result falls back to a zero centre, so the weight
                // check still has a target.
                distanceCenterToCurrentWeight = Weight.Zero;
            }

            return distanceCenterToCurrentWeight;
        }

        /// <summary>
        /// Chooses the prompt that tells the user to set the load: unload while still at the empty
        /// reading, preload for later steps, or test weight once a preload is recorded; any other
        /// StepState gives AwaitingUnload.
        /// </summary>
        protected virtual LinearityTestState GetNextLoadState()
        {
            LinearityTestState nextState = LinearityTestState.AwaitingUnload;
            switch (LTestResult.CurrentMeasurement.StepState)
            {
                case EnumStepState.None:
                    nextState = LTestResult.CountMeasurementFinished() > 0
                        ? LinearityTestState.AwaitingPreload
                        : LinearityTestState.AwaitingUnload;
                    break;
                case EnumStepState.InProgress:
                    nextState = LinearityTestState.AwaitingTestWeightLoad;
                    break;
            }
            return nextState;
        }

        /// <summary>
        /// Same choice as GetNextLoadState, but for the takeover request that follows; any other
        /// StepState gives AwaitingEmptyTakeoverRequest.
        /// </summary>
        protected virtual LinearityTestState GetNextAwaitWeightTakeOverState()
        {
            LinearityTestState nextState = LinearityTestState.AwaitingEmptyTakeoverRequest;
            switch (LTestResult.CurrentMeasurement.StepState)
            {
                case EnumStepState.None:
                    nextState = LTestResult.CountMeasurementFinished() > 0
                        ? LinearityTestState.AwaitingPreloadWeightTakeoverRequest
                        : LinearityTestState.AwaitingEmptyTakeoverRequest;
                    break;
                case EnumStepState.InProgress:
                    nextState = LinearityTestState.AwaitingTestWeightTakeoverRequest;
                    break;
            }
            return nextState;
        }

        /// <summary>
        /// Same choice for the stability wait after takeover; a preload goes to
        /// AwaitingPreloadStability, which tares, and any other StepState gives
        /// AwaitingEmptyStability.
        /// </summary>
        protected virtual LinearityTestState GetNextAwaitingLoadStability()
        {
            LinearityTestState nextState = LinearityTestState.AwaitingEmptyStability;
            switch (LTestResult.CurrentMeasurement.StepState)
            {
                case EnumStepState.None:
                    nextState = LTestResult.CountMeasurementFinished() > 0
                        ? LinearityTestState.AwaitingPreloadStability
                        : LinearityTestState.AwaitingEmptyStability;
                    break;
                case EnumStepState.InProgress:
                    nextState = LinearityTestState.AwaitingTestWeightLoadStability;
                    break;
            }
            return nextState;
        }

        /// <summary>
        /// Stores the sample as preload or test weight according to StepState; in any other
        /// StepState the sample is not stored.
        /// </summary>
        protected virtual void RecordWeight(IWeightSample weightSample)
        {
            var lftTestResult = ((LinearityDifferentialTestResult)LTestResult);
            switch (lftTestResult.CurrentMeasurement.StepState)
            {
                case EnumStepState.None:
                    lftTestResult.SetPreloadWeightSample(weightSample);
                    break;
                case EnumStepState.InProgress:
                    lftTestResult.SetTestWeightSample(weightSample);
                    break;
            }
        }
    }
}
