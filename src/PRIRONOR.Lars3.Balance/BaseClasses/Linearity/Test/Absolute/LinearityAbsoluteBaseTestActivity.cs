/*
 * Runs the absolute linearity test as a polled state machine. Each RunStateMachine call consumes
 * at most one pending user request, reads the balance once, checks the reading against the current
 * step, and advances State. Steps and deviations live in a LinearityAbsoluteTestResult created on
 * first access, which moves the nominal load (WeightRange) on after every accepted sample. The
 * flow is: confirm settings and switch to user mode, zero the empty pan, capture the stable zero
 * reading, then for each step wait for the load, a take-over request and stability. When all steps
 * are taken the outcome is mapped to Result, and a record is written on Finish.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Absolute
{
    public class LinearityAbsoluteBaseTestActivity : LinearityBaseTestActivity
    {
        #region ToOverride

        public override string Name { get { return Text.LinearityAbsoluteTestTitle; } }

        /// <summary>
        /// Creates the absolute result on first access and keeps it in LTestResult, so later reads
        /// and the state machine share the same instance.
        /// </summary>
        public override ILinearityTestResult LinTestResult { get { return LTestResult ?? (LTestResult = new LinearityAbsoluteTestResult()); } }

        /// <summary>
        /// Nominal load of the step currently awaited, as set by the result after each accepted
        /// sample or undo.
        /// </summary>
        public Weight TestWeightStepLoad { get { return LinTestResult.WeightRange; } }

        #endregion

        public LinearityAbsoluteBaseTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceModeManager, core, weightProvider, testSpecificationProvider)
        { }

        protected async override Task RunStateMachine(CancellationToken cancellationToken)
        {
            // The pending request is read and cleared at once, so each user action is handled in
            // exactly one pass; a request that the current state does not expect is dropped.
            var asyncRequest = AsyncReq;
            AsyncReq = AsyncRequest.None;
            // Undo is handled before the reading, so the state chosen here is evaluated in this
            // same pass. With no finished measurement the test goes back to the empty-pan
            // confirmation; otherwise it waits for the load of the reopened step.
            if (asyncRequest == AsyncRequest.Undo)
            {
                LTestResult.Undo();
                Result = ExecutorResult.NotAvailable;
                State = LTestResult.CountMeasurementFinished() == 0 ? LinearityTestState.AwaitingPanEmptyConfirmation : LinearityTestState.AwaitingTestWeightLoad;
            }

            var weightSample = await GetCurrentWeight(cancellationToken);
            var editShots = false;
            var load = false;
            // Readings are not validated once the test is ready to finish or while settings await
            // confirmation; editShots and load then stay false.
            if (State != LinearityTestState.ReadyToFinish && State != LinearityTestState.SettingsConfirmed)
            {
                // Unit.None is accepted, so a sample without a display unit is not flagged; any
                // other unit must match the configured measurement unit.
                if (weightSample.DisplayUnit != Unit.None && weightSample.DisplayUnit != Testsettings.MeasurementUnit)
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                }
                else
                {
                    // While the mode is being switched, a missing or out-of-range reading is
                    // tolerated and not reported as an error.
                    if ((weightSample.Reading == null || weightSample.LoadRange != LoadRange.Normal) && State != LinearityTestState.SwitchingMode)
                    {
                        ErrorState = ErrorState.NoValidWeight;
                    }
                    else
                    {
                        ErrorState = ErrorState.NoError;
                        // editShots tells whether the reading lies within the band around zero,
                        // and load whether it lies within the same band around the current step's
                        // nominal load; the band is the test weight in grams times
                        // DeflectionFactor. Both stay false whenever an error was set above, which
                        // blocks every step that depends on them.
                        if (weightSample.Reading != null && LTestResult.WeightRange != null)
                        {
                            editShots = weightSample.Reading.IsInRange(Weight.Zero, new Weight(Settings.TestWeight.Gram * DeflectionFactor));
                            load = weightSample.Reading.IsInRange(LTestResult.WeightRange, new Weight(Settings.TestWeight.Gram * DeflectionFactor));
                        }
                    }
                }
            }

            switch (State)
            {
                case LinearityTestState.SettingsConfirmed:
                    if (asyncRequest == AsyncRequest.ConfirmSettings)
                    {
                        LTestResult.Reset(Settings.MaxCapacity, Settings.TestWeight, Settings.Tolerance, Settings.MeasurementUnit);
                        try
                        {
                            // The callback sets State to SwitchingMode on success or to the
                            // mode-manager error state. On cancellation the state left by the
                            // callback remains and the record is not initialized.
                            await BalanceModeManager.EnsureModeAsync(BalanceMode.User,
                                state => State = state == BalanceModeManagerState.ModeActionSuccess ? LinearityTestState.SwitchingMode : LinearityTestState.NoModeManagerModeErrorState, cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                            break;
                        }
                        // After the mode switch the record is initialized and the state moves to
                        // the empty-pan confirmation, replacing whatever the callback set.
                        await InitializeRecord(cancellationToken);
                        State = LinearityTestState.AwaitingPanEmptyConfirmation;
                    }
                    break;

                case LinearityTestState.AwaitingPanEmptyConfirmation:
                    if (asyncRequest == AsyncRequest.ConfirmPanEmpty)
                    {
                        try
                        {
                            // A separate token source lets zeroing be cancelled on its own through
                            // SubTaskCancellationToken, while the registration forwards
                            // cancellation of the outer token to it; both are disposed when
                            // zeroing ends.
                            using (SubTaskCancellationToken = new CancellationTokenSource())
                            {
                                State = LinearityTestState.Zeroing;
                                using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                                {
                                    await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);
                                }

                                State = LinearityTestState.AwaitingEmptyStability;
                            }
                        }
                        catch (ConnectorException)
                        {
                            // A connector failure ends the test as cancelled and is rethrown to
                            // the caller. A timeout ends it as cancelled without propagating, and
                            // a cancellation ends it as failed.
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
                            Result = ExecutorResult.Failed;
                            State = LinearityTestState.ReadyToFinish;
                        }
                    }
                    break;

                case LinearityTestState.AwaitingEmptyStability:
                    // The zero step is taken only when the reading is near zero and stable. A
                    // fresh sample is then read and stored as the first measurement, which also
                    // makes the result advance WeightRange to the first load.
                    if (editShots && weightSample.IsStable)
                    {
                        weightSample = await GetCurrentWeight(cancellationToken);
                        LTestResult.SetTestWeightSample(weightSample);
                        State = LinearityTestState.AwaitingTestWeightLoad;
                    }
                    break;

                case LinearityTestState.AwaitingTestWeightLoad:
                    if (load)
                    {
                        State = LinearityTestState.AwaitingTestWeightTakeoverRequest;
                    }
                    break;

                case LinearityTestState.AwaitingTestWeightTakeoverRequest:
                    // Removing the weight before the take-over request falls back to waiting for
                    // the load; a TakeWeight request checked afterwards still wins in the same
                    // pass.
                    if (!load)
                    {
                        State = LinearityTestState.AwaitingTestWeightLoad;
                    }
                    if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        State = LinearityTestState.AwaitingTestWeightLoadStability;
                    }
                    break;

                case LinearityTestState.AwaitingTestWeightLoadStability:
                    // The sample is stored only when it is still in range and stable; otherwise
                    // the state is kept and the next pass retries.
                    if (load && weightSample.IsStable)
                    {
                        LTestResult.SetTestWeightSample(weightSample);
                        State = LTestResult.IsMeasurementFinished() ? LinearityTestState.ReadyToFinish : LinearityTestState.AwaitingTestWeightLoad;
                        if (State == LinearityTestState.ReadyToFinish)
                        {
                            // Passed and InTolerance map to Passed, and Failed and OutOfTolerance
                            // map to Failed; any other outcome leaves Result unchanged.
                            switch (LTestResult.TestResult)
                            {
                                case TestResult.Passed:
                                    Result = ExecutorResult.Passed;
                                    break;
                                case TestResult.Failed:
                                    Result = ExecutorResult.Failed;
                                    break;
                                case TestResult.InTolerance:
                                    Result = ExecutorResult.Passed;
                                    break;
                                case TestResult.OutOfTolerance:
                                    Result = ExecutorResult.Failed;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    break;

                case LinearityTestState.AwaitingEmptyTakeoverRequest:
                    // Leaving the zero band sends the test back to waiting for empty stability. A
                    // TakeWeight request goes straight to the load step if the reading is stable,
                    // otherwise to the take-over stability state.
                    if (!editShots)
                    {
                        State = LinearityTestState.AwaitingEmptyStability;
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        State = weightSample.IsStable ? LinearityTestState.AwaitingTestWeightLoad : LinearityTestState.AwaitingEmptyTakeoverStability;
                    }
                    break;

                case LinearityTestState.ReadyToFinish:
                    if (asyncRequest == AsyncRequest.Finish)
                    {
                        // The record is written before State becomes Finished, so an exception
                        // while creating it leaves the test in ReadyToFinish.
                        await CreateRecord(cancellationToken);
                        State = LinearityTestState.Finished;
                    }
                    break;

                default:
                    break;
            }
        }

        #region Base Implementation of virtual methods

        /// <summary>
        /// Writes one row per step (number, nominal load, reading, deviation and timestamp) in the
        /// order of the header keys.
        /// </summary>
        protected override void AppendMeasurementTable(FormattedResult result)
        {
            result.AppendTableHeader(new TableHeader3
            {
                Keys = new[] { "Balance:Nr", "Balance:Testload", "Balance:Reading", "Balance:Deviation", "Balance:Timestamp" }
            });

            foreach (var m in LinTestResult.TestMeasurements)
            {
                // Every entry is cast to the absolute type, so the result must hold only
                // LinearityAbsoluteTestMeasurement items. A step with no timestamp, not yet taken,
                // shows Text.NA; the others use the general date/time pattern of the current
                // culture.
                var measurement = (LinearityAbsoluteTestMeasurement)m;
                string timestamp = Text.NA;
                if (m.Timestamp != null)
                    timestamp = m.Timestamp.Value.ToString("G");
                result.AppendTableRow(new TableRow3
                {
                    Values = new[] { m.Number.ToString(), FormatWeight(measurement.TestLoadStepWeight), FormatWeight(measurement.TestWeight), FormatWeight(measurement.DeviationAbs), timestamp }
                });
            }
        }

        #endregion
    }
}
