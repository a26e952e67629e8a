/*
 * Drives two device pressure checks, a fill pump test (standard) and a pressure leakage test
 * (extended), as a two-item checklist activity, and writes their readings, checklist ticks and
 * device errors into a record. Every public start and stop method goes through DoFunctionAsync,
 * which sets ActPxManTestsState, runs one device method through ExecuteMethod on a thread-pool
 * task, fills the matching result collection and ticks Pass or Fail on the checklist item named by
 * the test text. ActPxManTestsState is the shared state read by the pressure notification handler,
 * by the polling loop started on activation and by the view converters. Mechanics are reset on
 * activation, on cancel and in Proceed. CreateRecord reads the collections and ErrorList filled
 * along the way.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxPressureLeakageTests
{
    public class PressureLeakageTestsActivity : InMotionChecklistBaseActivity
    {
        private readonly ICore _core;
        /// <summary>
        /// Holds the last entry built by AddToErrorList and is replaced on each call; ErrorList
        /// keeps every entry.
        /// </summary>
        private IInMotionTestError ErrorData;

        #region private Properties

        /// <summary>
        /// Rebuilt by OnReset with two items. SetResult and DeleteResult find items by comparing
        /// Identifier with the test text they are given.
        /// </summary>
        private ChecklistItem[] _items;
        private readonly IInMotionCommunication _inMotionCommunication;
        private IRecordService _recordService;
        private InMotionInstrumentInfo _instrumentInfo;

        /// <summary>
        /// These texts are passed to SetResult and DeleteResult as item identifiers, and they name
        /// the test in ErrorList entries.
        /// </summary>
        private const string PressureLeakageText = "Pressure leakage test";
        private const string FillPumpText = "Fill pump test";
        #endregion

        #region Public Properties

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public override string Name => InMotionText.PxPressureLeakageTestsTitle;


        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Each call builds new option objects, so every checklist item and every read of
        /// ChecklistOptions gets its own set, with N/A checked at the start.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[] {
                new ChecklistItemOption {Name = Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed },
                new ChecklistItemOption {Name = Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption {Name = Text.NA, RelatedResult = ExecutorResult.NotAvailable, IsChecked = true },
            };
        }

        /// <summary>
        /// Set to the error message plus detail when a device error occurs, by DoFunctionAsync and
        /// by the polling loop; this class never clears it.
        /// </summary>
        private string _deviceMessage;

        public string DeviceMessage
        { 
            get { return _deviceMessage; }
            set
            {
                _deviceMessage = value;
                RaisePropertyChanged(nameof(DeviceMessage));
            }
        }

        /// <summary>
        /// Pressure for the standard test; the notification handler writes 0 here in every other
        /// state.
        /// </summary>
        private float actSystemPressure1;
        public float ActSystemPressure1
        {
            get { return actSystemPressure1; }
            set { actSystemPressure1 = value; RaisePropertyChanged(nameof(ActSystemPressure1)); }
        }

        private float actSystemPressure2;
        public float ActSystemPressure2
        {
            get { return actSystemPressure2; }
            set { actSystemPressure2 = value; RaisePropertyChanged(nameof(ActSystemPressure2)); }
        }

        /// <summary>
        /// Starts at ReadyState. The setter raises PropertyChanged so bound converters re-evaluate.
        /// It is written both from the async methods and from the polling task.
        /// </summary>
        private PressureLeakageTestsState _actPxManTestsState = PressureLeakageTestsState.ReadyState;

        public PressureLeakageTestsState ActPxManTestsState
        {
            get { return _actPxManTestsState; }
            private set
            {
                _actPxManTestsState = value;
                 
                RaisePropertyChanged(nameof(ActPxManTestsState)); 
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The activity begins in ChecklistActivityState.Started; the same record service goes to
        /// the base class and into _recordService for CreateRecord.
        /// </summary>
        public PressureLeakageTestsActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication)
            : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
        }

        #endregion

        #region Activity Overrides
        /// <summary>
        /// Stops the extended test and resets the mechanics before the base cancel. Because the
        /// stop goes through DoFunctionAsync, it resets the pressure leakage item to N/A, and marks
        /// it failed if the device reports an error.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            await StopExtendedTestAsyncAsync();
            await ResetMechanicsAsync();

            await base.OnCancelAsync();
        }

        /// <summary>
        /// Starts the 500 ms error polling loop without awaiting it; the loop ends when
        /// cancellationToken is cancelled.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            BackgroundWorker(500, cancellationToken);
            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// Refuses activation unless the core is connected, then resets the mechanics;
        /// ResetMechanicsAsync always ends in ReadyState, so each run starts from there.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            await ResetMechanicsAsync();

            await base.OnActivateAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Kept for CreateRecord, which writes its software version into the record.
            _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);

            // Subscribing here lets pressure readings reach the handler from initialization on, in
            // any state.
            _inMotionCommunication.GetInMotionConnection().GetInMotionService().evtInMotionPressureNotifReceived
                += InMotionServiceOnevtInMotionPressureNotifReceived;

            await base.OnInitializeAsync(cancellationToken);

        }
        #endregion

        #region callbacks for pressure

        /// <summary>
        /// Routes the first pressure value to ActSystemPressure1 during the standard test or to
        /// ActSystemPressure2 during the extended test, and zeroes the other one. In any other
        /// state both are 0. Example: pressure [2.5, …] in ExtendedTestRunningState gives 0 and
        /// 2.5.
        /// </summary>
        private void InMotionServiceOnevtInMotionPressureNotifReceived(object sender, InMotionPXPressureEventArgs e)
        {
            if (ActPxManTestsState == PressureLeakageTestsState.StandardTestRunningState)
            {
                ActSystemPressure1 = e.pressure[0]; 
                ActSystemPressure2 = 0;
            }
            else if (ActPxManTestsState == PressureLeakageTestsState.ExtendedTestRunningState)
            {
                ActSystemPressure2 = e.pressure[0];
                ActSystemPressure1 = 0;
            }
            else
            {
                ActSystemPressure1 = 0;
                ActSystemPressure2 = 0;
            }
        }

        #endregion

        /// <summary>
        /// Any change on a checklist item after a finished test returns the state to ReadyState.
        /// IsTargetValueInputEnabledConverter maps that state to "true" and IsGridEnabledConverter
        /// maps it to "false".
        /// </summary>
        protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ActPxManTestsState == PressureLeakageTestsState.StandardTestDoneState ||
                ActPxManTestsState == PressureLeakageTestsState.ExtendedTestDoneState)
            {
                ActPxManTestsState = PressureLeakageTestsState.ReadyState;
            }

            base.Item_PropertyChanged(sender, e);
        }

        /// <summary>
        /// Resets the mechanics first, then sets State to Finished before Finish is awaited.
        /// </summary>
        public async Task Proceed()
        {
            await ResetMechanicsAsync();
            State = ChecklistActivityState.Finished;
            await Finish();
        }

        /// <summary>
        /// Rows of the standard (fill pump) test; cleared at the start of each run and read by
        /// CreateRecord.
        /// </summary>
        public ObservableCollection<PressureLeakageTestResultItem> PressureLeakageTestResultItems = new ObservableCollection<PressureLeakageTestResultItem>();
        /// <summary>
        /// Rows of the extended (pressure leakage) test, handled the same way as the standard rows.
        /// </summary>
        public ObservableCollection<PressureLeakageTestResultItem> PressureLeakageExtendedPxTestResultItems = new ObservableCollection<PressureLeakageTestResultItem>();

        /// <summary>
        /// Sets state while the device method runs, then errorState on a non-zero errorCode or
        /// endState otherwise; errorText names the test in ErrorList. The item for test is first
        /// reset to N/A. An exception from ExecuteMethod propagates and leaves the state at state.
        /// Example: StartStandardTestAsync sets StandardTestRunningState and fills
        /// PressureLeakageTestResultItems, then, with errorCode 0, ticks Pass on the fill pump item
        /// and returns to ReadyState.
        /// </summary>
        private async Task DoFunctionAsync(PressureLeakageTestsState state, string test, string errorText, InMotionMethods method, PressureLeakageTestsState errorState, PressureLeakageTestsState endState)
        {
            DeleteResult(test);
            ActPxManTestsState = state;
            var error = new InMotionError();
            // Only one of the three branches matches a given method; the result type to cast to
            // depends on which device method ran.
            if (method == InMotionMethods.StartStandardPxTest)
            {
                PressureLeakageTestResultItems.Clear();

                // The standard test returns InMotionPXFillPumpResults, whose seven readings are
                // copied in display order.
                var stepResult = (InMotionPXFillPumpResults)await ExecuteMethod(method);
                 
                AddTestResultItems(stepResult.initialPressure, InMotionText.InitialPressure);
                AddTestResultItems(stepResult.builtUpPressure, InMotionText.BuildUpPressure);
                AddTestResultItems(stepResult.finalPressure, InMotionText.FinalPressure);
                AddTestResultItems(stepResult.pressureLeakage, InMotionText.PressureLeakage);
                AddTestResultItems(stepResult.rebuiltPressure, InMotionText.RebuildPressure);
                AddTestResultItems(stepResult.releasedPressure_sampleValve1, InMotionText.ReleasedPressureSampleValveOne);
                AddTestResultItems(stepResult.releasedPressure_sampleValve2, InMotionText.ReleasedPressureSampleValveTwo);
                error = stepResult.error;
            }

            if (method == InMotionMethods.StartExtendedPxTest)
            {
                PressureLeakageExtendedPxTestResultItems.Clear();

                // The extended test returns InMotionPXPressureLeakageResults, with five readings.
                var stepResult = (InMotionPXPressureLeakageResults)await ExecuteMethod(method);
                AddExtendedPxTestResultItems(stepResult.initialPressure, InMotionText.InitialPressure);
                AddExtendedPxTestResultItems(stepResult.builtUpPressure, InMotionText.BuildUpPressure);
                AddExtendedPxTestResultItems(stepResult.finalPressure, InMotionText.FinalPressure);
                AddExtendedPxTestResultItems(stepResult.pressureLeakage, InMotionText.PressureLeakage);
                AddExtendedPxTestResultItems(stepResult.releasedPressure, InMotionText.ReleasedPressure);

                error = stepResult.error;
            }

            if (method == InMotionMethods.StopExtendedPxTest || method == InMotionMethods.StopStandardPxTest)
            {
                // Stop methods return only an InMotionError, so no result rows change.
                error = (InMotionError)await ExecuteMethod(method);
            }

            // AddToErrorList ignores errorCode 0, so only failures are listed.
            AddToErrorList(errorText, error);

            if (error.errorCode != 0)
            {
                DeviceMessage = error.errorMessage + " " + error.errorDetail;
                SetResult(ExecutorResult.Failed, test);
                ActPxManTestsState = errorState;
            }
            else
            {
                // For a stop call the state is still the stopped state passed in, so Pass is never
                // ticked and the item keeps N/A from DeleteResult.
                if (ActPxManTestsState != PressureLeakageTestsState.ExtendedTestStoppedState &&
                   ActPxManTestsState != PressureLeakageTestsState.StandardTestStoppedState)
                {
                    SetResult(ExecutorResult.Passed, test);
                }
                ActPxManTestsState = endState;
            }
        }

        /// <summary>
        /// Copies one SingleTestResult into a standard-test row; AddExtendedPxTestResultItems does
        /// the same for the extended collection.
        /// </summary>
        private void AddTestResultItems(SingleTestResult result, string resultText)
        {
            PressureLeakageTestResultItems.Add(new PressureLeakageTestResultItem
            {
                itemName = resultText,
                value = result.value,
                minLimit = result.minLimit,
                maxLimit = result.maxLimit,
                success = result.success
            });
        }

        private void AddExtendedPxTestResultItems(SingleTestResult result, string resultText)
        {
            PressureLeakageExtendedPxTestResultItems.Add(new PressureLeakageTestResultItem
            {
                itemName = resultText,
                value = result.value,
                minLimit = result.minLimit,
                maxLimit = result.maxLimit,
                success = result.success
            });
        }

        /// <summary>
        /// Success returns to ReadyState; a device error leads to StandardTestFailedState.
        /// </summary>
        public async Task StartStandardTestAsync()
        {
            await DoFunctionAsync(PressureLeakageTestsState.StandardTestRunningState, FillPumpText, FillPumpText,
                InMotionMethods.StartStandardPxTest, PressureLeakageTestsState.StandardTestFailedState,
                PressureLeakageTestsState.ReadyState);
        }

        /// <summary>
        /// Success returns to ReadyState; a device error leads to ExtendedTestFailedState.
        /// </summary>
        public async Task StartExtendedTestAsync()
        {
            await DoFunctionAsync(PressureLeakageTestsState.ExtendedTestRunningState, PressureLeakageText,
                PressureLeakageText, InMotionMethods.StartExtendedPxTest,
                PressureLeakageTestsState.ExtendedTestFailedState, PressureLeakageTestsState.ReadyState);
        }

        /// <summary>
        /// Both stop methods end in their stopped state on success, which IsGridEnabledConverter
        /// does not treat as done, and in the failed state on a device error.
        /// </summary>
        public async Task StopStandardTestAsyncAsync()
        {
            await DoFunctionAsync(PressureLeakageTestsState.StandardTestStoppedState, FillPumpText,
                FillPumpText, InMotionMethods.StopStandardPxTest,
                PressureLeakageTestsState.StandardTestFailedState, PressureLeakageTestsState.StandardTestStoppedState);
        }

        public async Task StopExtendedTestAsyncAsync()
        {
            await DoFunctionAsync(PressureLeakageTestsState.ExtendedTestStoppedState, PressureLeakageText,
                PressureLeakageText, InMotionMethods.StopExtendedPxTest,
                PressureLeakageTestsState.ExtendedTestFailedState, PressureLeakageTestsState.ExtendedTestStoppedState);
        }

        /// <summary>
        /// Shows ResetMechanicsState, in which the grid is collapsed, while the device resets. It
        /// ends in ReadyState whether the call succeeds, returns an error or throws. Errors are
        /// only listed and never change a checklist result.
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
            try
            {
                ActPxManTestsState = PressureLeakageTestsState.ResetMechanicsState;
                var text = InMotionText.ResetMechanics;
                var error = (InMotionError)await ExecuteMethod(InMotionMethods.ResetMechanics);
               
                AddToErrorList(text, error);
                ActPxManTestsState = PressureLeakageTestsState.ReadyState;
            }
            catch (Exception)
            {
                ActPxManTestsState = PressureLeakageTestsState.ReadyState;
                
            }
        }

        #region callbacks

        public ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
        /// <summary>
        /// Receives one entry per non-zero device error from DoFunctionAsync, ResetMechanicsAsync
        /// and the polling loop; CreateRecord writes it to the record.
        /// </summary>
        public ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
        /// <summary>
        /// Runs the device method on a thread-pool task with a new SynchronousExecutor over a new
        /// InMotionCommunication for the core. The task uses the activity's
        /// CancellationTokenSource, whose token only prevents a task that has not started yet. The
        /// boxed result is cast by callers according to the method.
        /// </summary>
        private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
        {
            return await Task.Run(async () =>
                await new SynchronousExecutor(new InMotionCommunication(_core), inMotionMethod, CancellationTokenSource).Execute(0u),
                CancellationTokenSource.Token);
        }

        /// <summary>
        /// Checks the option whose RelatedResult matches on each item with the given identifier;
        /// this loop only sets IsChecked to true, never false.
        /// </summary>
        private void SetResult(ExecutorResult result, string testIdentifier)
        {
            foreach (var item in Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (var option in item.Options)
                    {
                        if (option.RelatedResult == result)
                        {
                            option.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets an item by checking its N/A option, matched by the display name Text.NA rather
        /// than by RelatedResult.
        /// </summary>
        private void DeleteResult(string testIdentifier)
        {
            foreach (var item in Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (var option in item.Options)
                    {
                        if (option.Name == Text.NA)
                        {
                            option.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Last error read by the polling loop, written on the worker thread.
        /// </summary>
        private InMotionError actErrorState = new InMotionError();
        /// <summary>
        /// While a standard or extended test runs, polls GetLastError once every milliseconds. A
        /// device error ends the run early: it is listed on the UI context, the item is marked
        /// Failed, the message is shown and the state moves to the failed state. An exception
        /// inside one pass is swallowed. Cancellation makes Task.Delay throw outside the try, which
        /// ends the task.
        /// </summary>
        private void BackgroundWorker(int milliseconds, CancellationToken token)
        {
            // Captured on the calling thread so that ErrorList, which is bound to the UI, is
            // changed there through Send, which blocks until the update is done.
            var uiContext = SynchronizationContext.Current;

            Task.Run(async () =>
            {
               while (!token.IsCancellationRequested)
               {
                    try
                    {
                        if (ActPxManTestsState == PressureLeakageTestsState.StandardTestRunningState || ActPxManTestsState == PressureLeakageTestsState.ExtendedTestRunningState)
                        {
                            InMotionError error = await _inMotionCommunication.GetLastError(CancellationTokenSource.Token);

                            actErrorState = error;
                            if (actErrorState.errorCode != 0)
                            {
                                if (ActPxManTestsState == PressureLeakageTestsState.StandardTestRunningState)
                                {
                                    uiContext.Send(x => AddToErrorList(FillPumpText, actErrorState), null);
                                    SetResult(ExecutorResult.Failed, FillPumpText);
                                    DeviceMessage = actErrorState.errorMessage + " " + actErrorState.errorDetail;
                                    ActPxManTestsState = PressureLeakageTestsState.StandardTestFailedState;
                                }
                                // Not an else: after the first branch the state is
                                // StandardTestFailedState, so at most one branch runs per poll.
                                if (ActPxManTestsState == PressureLeakageTestsState.ExtendedTestRunningState)
                                {
                                    uiContext.Send(x => AddToErrorList(PressureLeakageText, actErrorState), null);
                                    SetResult(ExecutorResult.Failed, PressureLeakageText);
                                    DeviceMessage = actErrorState.errorMessage + " " + actErrorState.errorDetail;
                                    ActPxManTestsState = PressureLeakageTestsState.ExtendedTestFailedState;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        
                    }
                   await Task.Delay(TimeSpan.FromMilliseconds(milliseconds), token);
               }

            }, token);
            
        }

        /// <summary>
        /// Returns at once for errorCode 0. Otherwise empty message, source or detail strings are
        /// stored as "-", so record cells are never blank.
        /// </summary>
        private void AddToErrorList(string test, InMotionError error)
        {
            if (error.errorCode == 0)
                return;

            ErrorData = new InMotionTestError();

            ErrorData.ItemText1 = test;
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
            ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
            ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";


            ErrorList.Add(ErrorData);
        }

        #endregion

        /// <summary>
        /// Recreates both checklist items with fresh options before the base reset, so earlier Pass
        /// and Fail ticks are dropped.
        /// </summary>
        protected override void OnReset()
        {
            _items = new List<ChecklistItem>
            {
                new ChecklistItem(string.Empty, FillPumpText, InMotionText.FillPumpTestResultIs, CreateOptions()),
                new ChecklistItem(string.Empty, PressureLeakageText, InMotionText.LeakagePressureTestResultIs, CreateOptions())
            }.ToArray();

            base.OnReset();
        }

        /// <summary>
        /// Record layout: a software version row, the results title and checklist table, then
        /// single-value tables for each test collection that has rows, remarks, and last the device
        /// errors. Values and limits use the invariant culture, so decimal separators do not depend
        /// on the locale.
        /// </summary>
        protected override void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);

            var result = new FormattedResult();
            result.AppendTableRow(new TableRow { Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion } });
            result.AppendTitle(new Title { Key = "Base:Results" });
            AppendChecklistTable(result);

            // The single-values title appears only if at least one test produced rows.
            if (PressureLeakageExtendedPxTestResultItems.Count > 0 || PressureLeakageTestResultItems.Count > 0)
            {
                result.AppendTitle(new Title { Key = "InMotion:SingleValues", });
                if (PressureLeakageTestResultItems.Count > 0)
                {
                    result.AppendTitle(new Title { Key = "InMotion:FillPumpTest" });

                    result.AppendTableHeader(new TableHeaderFixedEqualWidth
                    { Keys = new[] { "InMotion:Name", "InMotion:Value", "InMotion:MinLimit", "InMotion:MaxLimit", "InMotion:Passed" } });

                    foreach (var item in PressureLeakageTestResultItems)
                    {
                        result.AppendTableRow(new TableRow { Values = new[] { item.itemName, item.value.ToString(CultureInfo.InvariantCulture), item.minLimit.ToString(CultureInfo.InvariantCulture), item.maxLimit.ToString(CultureInfo.InvariantCulture) , item.success.ToString() } });
                    }
                 }

                if (PressureLeakageExtendedPxTestResultItems.Count > 0)
                {
                    result.AppendTitle(new Title { Key = "InMotion:PressureLeakageTest" });

                    result.AppendTableHeader(new TableHeaderFixedEqualWidth
                    { Keys = new[] { "InMotion:Name", "InMotion:Value", "InMotion:MinLimit", "InMotion:MaxLimit", "InMotion:Passed" } });

                    foreach (var item in PressureLeakageExtendedPxTestResultItems)
                    {
                        result.AppendTableRow(new TableRow { Values = new[] { item.itemName, item.value.ToString(CultureInfo.InvariantCulture), item.minLimit.ToString(CultureInfo.InvariantCulture), item.maxLimit.ToString(CultureInfo.InvariantCulture) , item.success.ToString() } });
                    }
                }

            }
         
            AppendRemarks(result);

            if (ErrorList.Count > 0)
            {
                result.AppendTitle(new Title { Key = "InMotion:DeviceErrorStatus" });
                // A failure while building error rows is ignored, so the record is still appended
                // and finished.
                try
                {
                    foreach (var item in ErrorList)
                    {
                        result.AppendTableRow(new TableRow
                        {
                            Values = new[]
                            {
                            item.ItemText1, InMotionText.Code + ": " + item.ItemText2, InMotionText.Message + ": " + item.ItemText3,
                            InMotionText.Source + ": " +item.ItemText4, InMotionText.Detail + ": " + item.ItemText5
                        }
                        });
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            _recordService.AppendPart(result);

            _recordService.FinishRecord(null);

            // Runs only after the record has been finished.
            CreateCustomerReportEntry();
        }
    }
}
