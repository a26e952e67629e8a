/*
 * Runs an external-weight ABA repeatability test on a balance as a polled state machine, then
 * writes the results to a record and, optionally, to a customer report. Each RunStateMachine call
 * takes at most one pending asynchronous request, reads and classifies the current weight, then
 * advances at most one step. The steps run from confirmed settings through an emptied and zeroed
 * pan, then loading, taking over, measuring and unloading the test weight, repeated until
 * RepAbaTestResult reports the measurements finished. CreateRecord then reads the collected
 * measurements and settings. The customer report handler passed to the constructor decides whether
 * report sections are also written on completion and on cancellation.
 */
using PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using System;
using System.Threading;
using System.Threading.Tasks;
using Title = PRIRONOR.Lars3.Record.Title;
using ReportHelper = PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.External
{
    /// <summary>
    /// The state lives in the base class. Each RunStateMachine call moves at most one state, so
    /// reaching Finished takes many calls.
    /// </summary>
    public abstract class ExternalRepeatabilityAbaBaseTestActivity : RepeatabilityAbaBaseTestActivity
    {
        /// <summary>
        /// Shared by all instances and used only to log failures while the record is built.
        /// </summary>
        private static readonly ILogger Logger = new Logger();
        /// <summary>
        /// Chooses the test type and name written to customer report sections: true means
        /// mandatory, false means optional, and null leaves both empty.
        /// </summary>
        private readonly bool? _isMandatoryTest;
        /// <summary>
        /// Set once in the constructor and true exactly when a report handler was supplied. It
        /// guards every use of _customerReportFileHandler.
        /// </summary>
        private readonly bool _needsCustomerReportEntry;
        private readonly ICustomerReportFileHandler _customerReportFileHandler;

        /// <summary>
        /// Both trailing parameters are optional. Without a handler no customer report output is
        /// produced, but the record is still created.
        /// </summary>
        public ExternalRepeatabilityAbaBaseTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, IBalanceInfo balanceInfo, ICore core, IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider, ICustomerReportFileHandler customerReportFileHandler = null, bool? isMandatoryTest = null)
            : base(recordService, balance, balanceModeManager, balanceInfo, core, weightProvider, testSpecificationProvider)
        {
            _needsCustomerReportEntry = customerReportFileHandler != null;
            _customerReportFileHandler = customerReportFileHandler;
            _isMandatoryTest = isMandatoryTest;
        }

        public override string Name
        {
            get { return Properties.Text.RepeatabilityABAextMCTestTitle; }
        }

        /// <summary>
        /// Example: a true mandatory flag gives the name of McExternalRepeatabilityAbaMandatory,
        /// while null gives an empty string, so the report section has no type.
        /// </summary>
        protected virtual string TestType
        {
            get
            {
                if (_isMandatoryTest == true)
                    return MassComparatorTest.McExternalRepeatabilityAbaMandatory.ToString();

                if (_isMandatoryTest == false)
                    return MassComparatorTest.McExternalRepeatabilityAbaOptional.ToString();

                return string.Empty;
            }
        }

        /// <summary>
        /// Follows the same three cases as TestType, using localized text instead of an enum name.
        /// </summary>
        protected virtual string TestName
        {
            get
            {
                if (_isMandatoryTest == true)
                    return Properties.Text.RepeatabilityAbaMandatory;

                if (_isMandatoryTest == false)
                    return Properties.Text.RepeatabilityAbaOptional;

                return string.Empty;
            }
        }

        /// <summary>
        /// One tick of the test: take the pending request, sample the weight, derive ErrorState and
        /// the zero and load range flags, then act on the current State. The range flags stay false
        /// unless the sample passed every check.
        /// </summary>
        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            // filter asynchronous request so that it will not leak into the next stage if not handled in this one
            var asyncRequest = AsyncReq;
            AsyncReq = AsyncRequest.None;

            // undo actions may cause state changes and may therefore be executed at the beginning of the state machine run
            if (asyncRequest == AsyncRequest.Undo)
            {
                RunStateMachine_Undo();
            }

            // These defaults stay in place for states that skip the weight read and for samples
            // that fail the checks below.
            IWeightSample currentWeightSample = null;
            var isInZeroRange = false;
            var isInLoadRange = false;
            decimal? currentWeightTemperature = null;

            // No weight is read while waiting for settings confirmation or for the finish request.
            // Those states use neither the sample nor the range flags.
            if (State != RepeatabilityState.ReadyToFinish && State != RepeatabilityState.SettingsConfirmed)
            {
                currentWeightSample = await WeightProvider.GetCurrentWeight(cancellationToken);

                // The load cell temperature is read only for models that are not approved. If the
                // call throws NullReferenceException, the temperature stays null and the
                // measurement is stored without it.
                if (IsApprovedModel == false)
                {
                    try
                    {
                        currentWeightTemperature = await Balance.GetLoadCellTemperature(cancellationToken);
                    }
                    catch (NullReferenceException)
                    {
                    }
                }

                // The unit check wins over the reading checks. A display unit that is not None and
                // differs from the test unit sets WrongBalanceUnit even when the reading itself is
                // usable. A display unit of None passes this check.
                if (currentWeightSample.DisplayUnit != Unit.None && currentWeightSample.DisplayUnit != RepeatTestSettings.MeasurementUnit)
                {
                    ErrorState = ErrorState.WrongBalanceUnit;
                }
                else if (currentWeightSample.Reading == null || currentWeightSample.LoadRange != LoadRange.Normal)
                {
                    // A missing reading or a load range other than Normal leaves both range flags
                    // false, so no state can advance on such a sample.
                    ErrorState = ErrorState.NoValidWeight;
                }
                else
                {
                    ErrorState = ErrorState.NoError;
                    // Note: in main range, currentWeightSample.Reading will always be non-null
                    if (currentWeightSample.Reading != null)
                    {
                        // The zero check and the load check in IsWeightInLoadRange use the same
                        // width, the test weight in grams times DeflectionFactor. The zero check
                        // is centered on zero and the load check on the test weight, so both scale
                        // with the test weight.
                        isInZeroRange = currentWeightSample.Reading.IsInRange(Weight.Zero, new Weight(RepeatTestSettings.TestWeight.Gram * DeflectionFactor));
                        isInLoadRange = IsWeightInLoadRange(currentWeightSample);
                    }
                }
            }

            switch (State)
            {
                case RepeatabilityState.SettingsConfirmed:

                    // Only a ConfirmSettings request starts the test. The result is reset with the
                    // current settings before the balance mode is switched and the start status is
                    // captured for the record.
                    if (asyncRequest == AsyncRequest.ConfirmSettings)
                    {
                        RepAbaTestResult.Reset(RepeatTestSettings.TestWeight, RepAbaTestSettings.ToleranceAba,
                            RepeatTestSettings.MeasurementUnit, RepAbaTestSettings.NumberOfPretestsRequested, RepAbaTestSettings.NumberOfTestsRequested);

                        await SwitchBalanceMode(cancellationToken);
                        await StartStatusRecord(cancellationToken);

                        State = RepeatabilityState.AwaitingPanEmptyConfirmation;
                    }
                    break;

                case RepeatabilityState.AwaitingPanEmptyConfirmation:
                    if (asyncRequest == AsyncRequest.ConfirmPanEmpty)
                    {
                        try
                        {
                            // A separate token source lets zeroing be cancelled on its own.
                            // Registering its Cancel on the outer token means cancelling the whole
                            // run also stops zeroing. The registration and the source are disposed
                            // when zeroing ends.
                            using (SubTaskCancellationToken = new CancellationTokenSource())
                            {
                                State = RepeatabilityState.Zeroing;

                                using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
                                {
                                    await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);
                                }

                                State = RepeatabilityState.AwaitingEmptyStability;

                                // Moves the result to its first measurement once zero is set.
                                // Later measurements advance from the unload state instead.
                                RepAbaTestResult.SetNextMeasurement();
                            }
                        }
                        catch (ConnectorException)
                        {
                            // A connector failure cancels the test and is rethrown to the caller.
                            // Timeouts and cancellations below end the test the same way but are
                            // not rethrown.
                            Result = ExecutorResult.Canceled;
                            State = RepeatabilityState.ReadyToFinish;
                            throw;
                        }
                        catch (TimeoutException)
                        {
                            Result = ExecutorResult.Canceled;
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

                    // Needs both a stable reading and a reading in the zero range. A moving or
                    // loaded pan keeps the test waiting here.
                    if (isInZeroRange && currentWeightSample.IsStable)
                    {
                        State = RepeatabilityState.AwaitingTestWeightLoad;
                    }
                    break;

                case RepeatabilityState.AwaitingTestWeightLoad:

                    if (isInLoadRange)
                    {
                        // With auto start, the stabilization timer starts as soon as the weight is
                        // in the load range. Otherwise a TakeWeight request is awaited first in
                        // AwaitingTestWeightTakeoverRequest2.
                        if (RepAbaTestSettings.AutoStartSelection == EAutoStart.Active)
                        {
                            StabilizationTimer.Initialize(RepAbaTestSettings.StabilizationTime, 1000);
                            State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                        }
                        else
                        {
                            State = RepeatabilityState.AwaitingTestWeightTakeoverRequest2;
                        }
                    }
                    break;

                case RepeatabilityState.AwaitingTestWeightTakeoverRequest:
                    // NoValidWeight is checked before the range flag, because the flags are false
                    // for invalid samples. This sends the test to a waiting state that can resume
                    // rather than back to loading.
                    if (ErrorState == ErrorState.NoValidWeight)
                    {
                        StabilizationTimer.Stop();
                        State = RepeatabilityState.AwaitingTestWeightTakeoverRequestNoValidWeight;
                    }
                    else if (!isInLoadRange)
                    {
                        StabilizationTimer.Stop();
                        State = RepeatabilityState.AwaitingTestWeightLoad;
                    }
                    else
                    {
                        // Only a TakeWeight request moves on to measuring. The running timer alone
                        // changes no state here.
                        if (asyncRequest == AsyncRequest.TakeWeight)
                        {
                            State = RepeatabilityState.TakingMeasurement;
                        }
                    }
                    break;

                case RepeatabilityState.AwaitingTestWeightTakeoverRequest2:
                    // Manual start: the first TakeWeight request starts the timer and moves to
                    // AwaitingTestWeightTakeoverRequest, where a further TakeWeight request takes
                    // the measurement.
                    if (!isInLoadRange)
                    {
                        State = RepeatabilityState.AwaitingTestWeightLoad;
                    }
                    else if (asyncRequest == AsyncRequest.TakeWeight)
                    {
                        StabilizationTimer.Initialize(RepAbaTestSettings.StabilizationTime, 1000);
                        State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                    }
                    break;

                case RepeatabilityState.TakingMeasurement:

                    StabilizationTimer.End();
                    // Stores the sample and temperature read at the top of this call, which is one
                    // call after the TakeWeight request was handled.
                    RepAbaTestResult.SetMeasurement(currentWeightSample, currentWeightTemperature);

                    // The audible signal is given on Windows only, since Console.Beep with a
                    // frequency and duration is supported only there.
                    if (OperatingSystem.IsWindows())
                    {
                        Console.Beep(1000, 500);
                    }

                    // Another load and unload cycle follows unless IsMeasurementFinished reports
                    // completion.
                    State = RepAbaTestResult.IsMeasurementFinished() ? RepeatabilityState.ReadyToFinish : RepeatabilityState.AwaitingTestWeightUnload;

                    if (State == RepeatabilityState.ReadyToFinish)
                    {
                        // Passed and InTolerance both map to Passed, and Failed and OutOfTolerance
                        // both map to Failed. Any other test result leaves Result unchanged.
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

                    // Once the pan is unloaded, the next cycle starts by moving the result to its
                    // next measurement and waiting for the weight again.
                    if (IsWeightUnloaded(currentWeightSample))
                    {
                        State = RepeatabilityState.AwaitingTestWeightLoad;
                        RepAbaTestResult.SetNextMeasurement();
                    }
                    break;

                case RepeatabilityState.AwaitingTestWeightTakeoverRequestNoValidWeight:

                    // When the weight becomes valid again, the test returns to the takeover state.
                    // The timer is reinitialized only if its Counter is above zero.
                    if (ErrorState == ErrorState.NoError)
                    {
                        if (StabilizationTimer.Counter > 0)
                        {
                            StabilizationTimer.Initialize(RepAbaTestSettings.StabilizationTime, 1000);
                        }

                        State = RepeatabilityState.AwaitingTestWeightTakeoverRequest;
                    }
                    break;

                case RepeatabilityState.ReadyToFinish:
                    // Finished is reached only through an explicit Finish request. The switch has
                    // no Finished case, so later calls change no state.
                    if (asyncRequest == AsyncRequest.Finish)
                    {
                        State = RepeatabilityState.Finished;
                    }
                    break;
            }
        }

        protected virtual bool IsWeightUnloaded(IWeightSample currentWeightSample)
        {
            // Example: with a 200 g test weight and a DeflectionFactor of 0.05, the width is 10 g,
            // so the pan counts as unloaded at 190 g or less. It requires NoError in this call, so
            // a wrong unit or invalid reading never counts as unloaded.
            return ErrorState == ErrorState.NoError && currentWeightSample != null && currentWeightSample.Reading <= (RepeatTestSettings.TestWeight - new Weight(RepeatTestSettings.TestWeight.Gram * DeflectionFactor));
        }

        protected virtual bool IsWeightInLoadRange(IWeightSample currentWeightSample)
        {
            // Assumes a non-null Reading. RunStateMachine calls it only inside the NoError branch
            // after checking the reading. Derived tests can override the load criterion.
            return currentWeightSample.Reading.IsInRange(RepeatTestSettings.TestWeight, new Weight(RepeatTestSettings.TestWeight.Gram * DeflectionFactor));
        }

        /// <summary>
        /// Builds the record in a fixed order: start statuses captured when the test began, end
        /// statuses queried from the balance now, then settings, one table row per measurement, and
        /// overall results. Any exception is logged, and the record is still finished with the
        /// parts appended so far.
        /// </summary>
        protected override async Task CreateRecord(CancellationToken cancellationToken)
        {
            try
            {
                RecordService.StartRecord(GetType().FullName);
                RecordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
                RecordService.AppendPart(BalanceStartStatus);
                RecordService.AppendPart(AdjustmentStartStatus);
                RecordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(Balance, cancellationToken));
                RecordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(Balance, cancellationToken));

                var formattedResult = new FormattedResult();
                formattedResult.AppendTitle(new Title { Key = "Balance:TestSettingsTitle" });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:TestWeightTitle", Value = FormatWeight(RepeatTestSettings.TestWeight) });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(RepAbaTestSettings.ToleranceAba) });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:StabilizationTime", Value = RepAbaTestSettings.StabilizationTime + " " + Properties.Text.SecondUnit });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:NoOfNonReportedABAcycles", Value = RepAbaTestSettings.NumberOfPretestsRequested.ToString() });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:NumberOfABAcycles", Value = RepAbaTestSettings.NumberOfTestsRequested.ToString() });
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:Method_", Value = EnumToTranslatableKey.GetKey(RepAbaTestSettings.MethodSelection) });
                AddAutoStartSelectionForRecord(formattedResult);
                formattedResult.AppendTitle(new Title { Key = "Balance:MeasurementResults" });
                formattedResult.AppendTableHeader(new TableHeaderRptAba
                {
                    Keys = new[]
                    {
                        "Balance:Nr",
                        "Balance:AReading",
                        "Balance:BReading",
                        "Balance:Difference",
                        "Balance:ActualStdDeviation",
                        "Balance:Timestamp",
                        "Balance:CellTemperature",
                    }
                });

                foreach (var sample in RepeatTestResult.ReadOnlyTestMeasurements)
                {
                    // Every stored measurement is cast to RepeatabilityAbaTestMeasurement. Any
                    // other type throws InvalidCastException, which the catch below logs.
                    var repAbaMeasurement = (RepeatabilityAbaTestMeasurement)sample;
                    // Missing A, B or difference values give empty cells. The deviation cell shows
                    // the Balance:NA key when flagged and is empty when null. Temperature uses the
                    // #.00 format, so 23.456 becomes 23.46°C.
                    formattedResult.AppendTableRow(new TableRowRptAba
                    {
                        Values = new[]
                        {
                            sample.SampleId,
                            repAbaMeasurement.AReading != null ? FormatWeight(repAbaMeasurement.AReading?.Reading) : "",
                            repAbaMeasurement.BReading != null ? FormatWeight(repAbaMeasurement.BReading?.Reading) : "",
                            repAbaMeasurement.Difference != null ? FormatWeight(repAbaMeasurement.Difference) : "",
                            repAbaMeasurement.IsActualStdDeviationNa ? "Balance:NA" : repAbaMeasurement.ActualStdDeviation == null ? "" : FormatWeight(repAbaMeasurement.ActualStdDeviation),
                            sample.Timestamp?.ToString("T"),
                            repAbaMeasurement.IsTemperatureNa ? "Balance:NA" : string.Format("{0:#.00}°C", repAbaMeasurement.Temperature),
                        }
                    });
                }

                formattedResult.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:MeanOfDifferences", Value = FormatWeight(RepAbaTestResult.MeanDifference) });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:MinOfDifferences", Value = FormatWeight(RepAbaTestResult.MinDifference) });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:MaxOfDifferences", Value = FormatWeight(RepAbaTestResult.MaxDifference) });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:StandardDeviation", Value = FormatWeight(RepeatTestResult.StandardDeviation) });
                formattedResult.AppendParameter(new Parameter { Key = "Balance:Tolerance", Value = FormatWeight(RepAbaTestResult.ToleranceAba) });
                // A canceled run reports Timeout in place of the computed test result.
                formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:TestResult", Value = EnumToTranslatableKey.GetKey(Result == ExecutorResult.Canceled ? TestResult.Timeout : RepeatTestResult.TestResult) });

                RecordService.AppendPart(formattedResult);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            // FinishRecord runs even when building failed. The customer report comes after it, and
            // its exceptions are discarded so they cannot affect the record.
            RecordService.FinishRecord();

            if (_needsCustomerReportEntry)
            {
                try
                {
                    CreateCustomerReportEntry();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Virtual so that derived tests can change or drop the auto-start line of the settings
        /// list.
        /// </summary>
        protected virtual void AddAutoStartSelectionForRecord(FormattedResult formattedResult)
        {
            formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:StartTimerOnWeightDetection", Value = EnumToTranslatableKey.GetKey(RepAbaTestSettings.AutoStartSelection) });
        }

        /// <summary>
        /// Writes one section with three tables: test load and stabilization time, one row per
        /// measurement, and standard deviation against the ABA tolerance with a yes or no verdict.
        /// Only a TestResult of Passed prints Yes.
        /// </summary>
        private void CreateCustomerReportEntry()
        {
            var section = CreateReportSection();

            ICustomerReportItem settingsTable = ReportHelper.TableBuilder.createTable(
                ReportItemId.SettingsTable.ToString(), Properties.Text.TestSettingsTitle, Properties.Text.Values);
            ReportHelper.TableBuilder.addDataRowToTable((Table)settingsTable, "", Properties.Text.Testload,
                FormatWeight(RepeatTestSettings.TestWeight));
            ReportHelper.TableBuilder.addDataRowToTable((Table)settingsTable, "", Properties.Text.StabilizationTime,
                RepAbaTestSettings.StabilizationTime + " " + Properties.Text.SecondUnit);
            section.addChild(ref settingsTable);

            ICustomerReportItem measurementTable = ReportHelper.TableBuilder.createTable(
                ReportItemId.MeasurementTable.ToString(), Properties.Text.Measurements, Properties.Text.Values, Properties.Text.Values);
            // The metadata value is twice the pretest count, so three pretests give "6".
            measurementTable.addMetaData("AddtionalPreWeighingRows", (RepAbaTestSettings.NumberOfPretestsRequested * 2).ToString());
            foreach (var sample in RepeatTestResult.ReadOnlyTestMeasurements)
            {
                var repAbaMeasurement = (RepeatabilityAbaTestMeasurement)sample;
                // Each row has a single reading cell, holding the A reading if present, otherwise
                // the B reading, otherwise empty, followed by the difference.
                ReportHelper.TableBuilder.addDataRowToTable((Table)measurementTable, "", sample.SampleId,
                    repAbaMeasurement.AReading != null ? FormatWeight(repAbaMeasurement.AReading?.Reading) :
                    repAbaMeasurement.BReading != null ? FormatWeight(repAbaMeasurement.BReading?.Reading) : string.Empty,
                    repAbaMeasurement.Difference != null ? FormatWeight(repAbaMeasurement.Difference) : string.Empty);
            }
            section.addChild(ref measurementTable);

            ICustomerReportItem resultTable = ReportHelper.TableBuilder.createTable(
                ReportItemId.ResultTable.ToString(), Properties.Text.OverallResultsTitle, Properties.Text.Values);
            ReportHelper.TableBuilder.addDataRowToTable((Table)resultTable, "", Properties.Text.StdDeviationAba,
                FormatWeight(RepeatTestResult.StandardDeviation));
            ReportHelper.TableBuilder.addDataRowToTable((Table)resultTable, "", Properties.Text.ManufacturerSpecification,
                FormatWeight(RepAbaTestResult.ToleranceAba));
            ReportHelper.TableBuilder.addDataRowToTable((Table)resultTable, "", Properties.Text.SpecificationMet,
                RepeatTestResult.TestResult == TestResult.Passed ? Properties.Text.Yes : Properties.Text.No);
            section.addChild(ref resultTable);

            // The handler is non-null here because this method runs only when
            // _needsCustomerReportEntry is set.
            _customerReportFileHandler.AddDataToFile(section);
        }

        /// <summary>
        /// On cancellation, a section holding only the type, the name and the current Result is
        /// written, with no tables. Nothing is awaited, so a completed task is returned.
        /// </summary>
        protected override Task OnCancelAsync()
        {
            if (_needsCustomerReportEntry)
            {
                var section = CreateReportSection();
                _customerReportFileHandler.AddDataToFile(section);
            }

            return Task.FromResult(0);
        }

        private Section CreateReportSection()
        {
            // TestType and TestName are empty when the mandatory flag is null, and Result is
            // written by its enum name.
            return new Section(TestType, TestName, Result.ToString());
        }
    }
}
