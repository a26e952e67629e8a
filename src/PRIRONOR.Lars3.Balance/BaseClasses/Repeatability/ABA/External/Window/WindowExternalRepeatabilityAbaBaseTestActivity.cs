/*
 * Runs a window-mode external ABA repeatability test as a polled state machine. Each
 * RunStateMachine pass takes one pending AsyncRequest and, unless the test is ready to finish,
 * reads the current weight sample and, on non-approved models, the load-cell temperature. It turns
 * that sample into an ErrorState plus zero-range and load-range flags, then moves State at most
 * one step. The steps run from settings confirmation through zeroing, a stable empty pan and an
 * unload check, then repeat a load, takeover, measurement and unload cycle until RepAbaTestResult
 * reports finished. At that point Result is set from the test outcome.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.External.Window;
using PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.External.Window
{
    /// <summary>
    /// Load checks use the sample's LoadRange classification instead of weight thresholds, and
    /// settings come from the window-specific settings type.
    /// </summary>
    public abstract class WindowExternalRepeatabilityAbaBaseTestActivity : ExternalRepeatabilityAbaBaseTestActivity
    {
        public override string Name
        {
            get { return Text.RepeatabilityABAWindowMcExtTestTitle; }
        }

        public override RepeatabilityBaseSettings RepeatTestSettings
        {
            get
            {
                // Created on first read and stored in ActivityTestSettings, so every later read
                // and the base class share the same instance.
                return ActivityTestSettings ?? (ActivityTestSettings = new WindowExternalRepeatabilityAbaTestSettings());
            }
        }

        protected override string TestType
        {
            get
            {
                return MassComparatorTest.McExternalRepeatabilityWindow.ToString();
            }
        }

        protected override string TestName
        {
            get { return Text.RepeatabilityABAWindowMc; }
        }

        public WindowExternalRepeatabilityAbaBaseTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, IBalanceInfo balanceInfo, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider, ICustomerReportFileHandler customerReportFileHandler = null, bool? isMandatoryTest = null)
            : base(recordService, balance, balanceModeManager, balanceInfo, core, weightProvider, testSpecificationProvider, customerReportFileHandler, isMandatoryTest)
        { }

        /// <summary>
        /// Window mode writes no auto-start selection entry into the formatted result.
        /// </summary>
        protected override void AddAutoStartSelectionForRecord(FormattedResult formattedResult) { }

        protected override bool IsWeightUnloaded(IWeightSample currentWeightSample)
        {
            // A null sample never counts as unloaded, and only the Underload range counts, so a
            // Normal-range reading near zero does not qualify.
            return currentWeightSample != null && currentWeightSample.LoadRange == LoadRange.Underload;
        }

        protected override bool IsWeightInLoadRange(IWeightSample currentWeightSample)
        {
            // A null sample or any range other than Normal counts as not loaded.
            return currentWeightSample != null && currentWeightSample.LoadRange == LoadRange.Normal;
        }

        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            // The request is read and cleared at the start, so each request is seen by one pass
            // only. A request the current state does not handle is dropped.
            var actualAsyncReq = AsyncReq;
            AsyncReq = AsyncRequest.None;
            if (actualAsyncReq == AsyncRequest.Undo)
            {
                // Undo is handled before the weight is read, so the switch below runs on whatever
                // State is left after it.
                RunStateMachine_Undo();
            }
            IWeightSample currentWeightSample = null;
            var isInZeroRange = false;
            var isInLoadRange = false;
            decimal? currentWeightTemperature = null;
            // In ReadyToFinish no weight is read: the sample stays null, both flags stay false,
            // and only a Finish request has any effect.
            if (State != RepeatabilityState.ReadyToFinish)
            {
                currentWeightSample = await WeightProvider.GetCurrentWeight(cancellationToken);

                if (!IsApprovedModel)
                {
                    try
                    {
                        // A NullReferenceException from this call is swallowed, so the measurement
                        // is later stored with a null temperature.
                        currentWeightTemperature = await this.Balance.GetLoadCellTemperature(cancellationToken);
                    }
                    catch (NullReferenceException)
                    { }
                }

               // A unit of None passes this check. A unit that differs from the settings sets
               // WrongBalanceUnit and leaves both flags false, so no load or zero transition can
               // fire on that pass.
               if (currentWeightSample.DisplayUnit != Unit.None && currentWeightSample.DisplayUnit != this.RepeatTestSettings.MeasurementUnit)
                {
                    this.ErrorState = ErrorState.WrongBalanceUnit;
                }
                else if (currentWeightSample.Reading == null
                    || currentWeightSample.LoadRange != LoadRange.Normal)
                {
                    // This covers an Underload reading, so an empty pan reports NoValidWeight even
                    // though IsWeightUnloaded accepts it.
                    this.ErrorState = ErrorState.NoValidWeight;
                }
                else
                {
                    this.ErrorState = ErrorState.NoError;
                    if (currentWeightSample.Reading != null)
                    {
                        // The zero window runs from zero up to the test weight times
                        // DeflectionFactor. For example, a factor of 0.05 with a 200 g test weight
                        // allows up to 10 g.
                        isInZeroRange = currentWeightSample.Reading.IsInRange(Weight.Zero,
                            new Weight(RepeatTestSettings.TestWeight.Gram * DeflectionFactor));
                        // With this class's override the result is always true here, because this
                        // branch already requires the Normal range.
                        isInLoadRange = IsWeightInLoadRange(currentWeightSample);
                    }
                }
            }

            switch (State)
            {
                case RepeatabilityState.SettingsConfirmed:
                    if (actualAsyncReq == AsyncRequest.ConfirmSettings)
                    {
                        // The result is reset with the weight, tolerance, unit and requested
                        // pretest and test counts before the balance mode is switched and the
                        // status record is started.
                        RepAbaTestResult.Reset(RepeatTestSettings.TestWeight, RepAbaTestSettings.ToleranceAba,
                            RepeatTestSettings.MeasurementUnit, RepAbaTestSettings.NumberOfPretestsRequested,
                            RepAbaTestSettings.NumberOfTestsRequested);
                        await SwitchBalanceMode(cancellationToken);
                        await StartStatusRecord(cancellationToken);
                        State = RepeatabilityState.AwaitingPanEmptyConfirmation;
                    }
                    break;

                case RepeatabilityState.AwaitingPanEmptyConfirmation:
                    if (actualAsyncReq == AsyncRequest.ConfirmPanEmpty)
                    {
                        try
                        {
                            // The sub-task source is exposed through SubTaskCancellationToken so
                            // that zeroing can be cancelled on its own, and the outer token is
                            // registered to cancel it too. Both are disposed when zeroing ends.
                            using (var tokenSource = SubTaskCancellationToken = new CancellationTokenSource())
                            using (cancellationToken.Register(tokenSource.Cancel))
                            {
                                State = RepeatabilityState.Zeroing;
                                await Balance.SetBalanceToZeroAsync(tokenSource.Token);
                                State = RepeatabilityState.AwaitingEmptyStability;
                                // The measurement index advances only after zeroing succeeds.
                                RepAbaTestResult.SetNextMeasurement();
                            }
                        }
                        catch (ConnectorException)
                        {
                            // A connector error fails the test and is rethrown. A timeout fails
                            // the test and a cancellation marks it canceled, and neither of those
                            // two is rethrown. All three paths go to ReadyToFinish.
                            Result = ExecutorResult.Failed;
                            State = RepeatabilityState.ReadyToFinish;
                            throw;
                        }
                        catch (TimeoutException)
                        {
                            Result = ExecutorResult.Failed;
                            State = RepeatabilityState.ReadyToFinish;
                        }
                        catch (OperationCanceledException)
                        {
                            Result = ExecutorResult.Canceled;
                            State = RepeatabilityState.ReadyToFinish;
                        }
                    }
                    break;

                case RepeatabilityState.AwaitingEmptyStability:
                    // Needs both a reading inside the zero window and a stable sample. Because the
                    // flag is only set when there is no error, an Underload reading never
                    // satisfies it.
                    if (isInZeroRange && currentWeightSample.IsStable)
                    {
                        State = RepeatabilityState.AwaitingAfterZeroRemoveWeight;
                    }
                    break;
                
                case RepeatabilityState.AwaitingAfterZeroRemoveWeight:
                    // Moves on only once the sample reports Underload.
                    if (IsWeightUnloaded(currentWeightSample))
                    {
                        State = RepeatabilityState.AwaitingTestWeightLoad;
                    }
                    break;

                case RepeatabilityState.AwaitingTestWeightLoad:
                    if (isInLoadRange)
                    {   
                        // With auto-start active, the stabilization timer starts as soon as the
                        // weight is in range. With it off, the test waits in the second takeover
                        // state for a TakeWeight request.
                        if (RepAbaTestSettings.AutoStartSelection == EAutoStart.Active)
                        {   
                            this.StabilizationTimer.Initialize(RepAbaTestSettings.StabilizationTime, 1000); //Start timer and ask for Test takeover 
                            State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                        }
                        else //Automatic Measurement Triggers: Off
                        {   
                            State = RepeatabilityState.AwaitingTestWeightTakeoverRequest2;
                        }
                    }
                    break;

                case RepeatabilityState.AwaitingTestWeightTakeoverRequest:
                    // The invalid-weight check must come first: isInLoadRange is also false then,
                    // and checking it first would send the test back to waiting for a load instead
                    // of pausing.
                    if (ErrorState == ErrorState.NoValidWeight)
                    {
                        this.StabilizationTimer.Stop();
                        State = RepeatabilityState.AwaitingTestWeightTakeoverRequestNoValidWeight;
                    }
                    else if (!isInLoadRange)
                    {
                        this.StabilizationTimer.Stop();
                        State = RepeatabilityState.AwaitingTestWeightLoad;
                    }
                    else if (actualAsyncReq == AsyncRequest.TakeWeight)
                    {
                        State = RepeatabilityState.TakingMeasurement;
                    }
                    break;

                case RepeatabilityState.AwaitingTestWeightTakeoverRequest2:
                    if (!isInLoadRange)
                    {
                        State = RepeatabilityState.AwaitingTestWeightLoad;
                    }
                    else if (actualAsyncReq == AsyncRequest.TakeWeight)
                    {
                        // In manual mode the first TakeWeight only starts the stabilization timer.
                        // A further TakeWeight in the first takeover state triggers the
                        // measurement.
                        StabilizationTimer.Initialize(RepAbaTestSettings.StabilizationTime, 1000);
                        State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                    }
                    break;

                case RepeatabilityState.TakingMeasurement:
                    // The timer is ended and the sample is stored with its temperature, which may
                    // be null. Console.Beep then sounds 1000 Hz for 500 ms. The state goes to
                    // ReadyToFinish if all measurements are done, otherwise to waiting for unload.
                    this.StabilizationTimer.End();
                    RepAbaTestResult.SetMeasurement(currentWeightSample, currentWeightTemperature);
                    Console.Beep(1000, 500);
                    State = RepAbaTestResult.IsMeasurementFinished()
                        ? RepeatabilityState.ReadyToFinish
                        : RepeatabilityState.AwaitingTestWeightUnload;
                    if (State == RepeatabilityState.ReadyToFinish)
                    {
                        // Passed and InTolerance map to Passed, and Failed and OutOfTolerance map
                        // to Failed. Any other value leaves Result unchanged.
                        switch (RepeatTestResult.TestResult)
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
                        }
                    }
                    break;

                case RepeatabilityState.AwaitingTestWeightUnload:
                    // An unload advances the measurement index and returns the test to waiting for
                    // the next load.
                    if (IsWeightUnloaded(currentWeightSample))
                    {
                        State = RepeatabilityState.AwaitingTestWeightLoad;
                        RepAbaTestResult.SetNextMeasurement();
                    }
                    break;

                case RepeatabilityState.AwaitingTestWeightTakeoverRequestNoValidWeight:
                    if (ErrorState == ErrorState.NoError)
                    {
                        // Once the weight is valid again, the timer restarts from the full
                        // stabilization time only if its counter is still above zero. A timer that
                        // has run out is left as it is.
                        if (this.StabilizationTimer.Counter > 0)
                        {
                            this.StabilizationTimer.Initialize(RepAbaTestSettings.StabilizationTime, 1000);
                        }
                        State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                    }
                    break;

                case RepeatabilityState.ReadyToFinish:
                    // Failures and cancellations also end in ReadyToFinish, so the Finished state
                    // is reached only through this Finish request.
                    if (actualAsyncReq == AsyncRequest.Finish)
                    {
                        State = RepeatabilityState.Finished;
                    }
                    break;
            }
        }
    }
}
