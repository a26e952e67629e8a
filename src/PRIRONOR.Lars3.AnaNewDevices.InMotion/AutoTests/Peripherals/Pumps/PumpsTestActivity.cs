/*
 * Runs a pump checklist test on a connected instrument. Initialization reads which function boards
 * are fitted, and that decides whether OnReset builds checklist items for two, four or six pumps.
 * A StartPumpNTestAsync call resets that pump's item to N/A and sets a started state. Proceed then
 * reads that state and runs the matching instrument method through RunPumpTestAsync and
 * DoTestAsync; in any other state it finishes the activity. Each test checks the Pass or Fail
 * option, logs device errors and fills PumpTestResults with voltage readings and tolerances.
 * CreateRecord turns the checklist, errors and readings into a record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using inMotionService;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Pumps
{
    /// <summary>
    /// ActPumpsTestState links the public Start and Proceed calls: the Start methods only set a
    /// started state, and Proceed reads it to decide whether to run a test or end the activity.
    /// </summary>
    public class PumpsTestActivity : InMotionChecklistBaseActivity
    {
        /// <summary>
        /// Used to require a connected core on activation, and to build a fresh
        /// InMotionCommunication for every method run in ExecuteMethod. That is separate from
        /// _inMotionCommunication, which answers the board, counter, info and tolerance queries.
        /// </summary>
        private readonly ICore _core;
        /// <summary>
        /// Starts as ReadyState, so calling Proceed before any Start call finishes the activity
        /// instead of testing.
        /// </summary>
        private PumpsTestState _actPumpsTestState = PumpsTestState.ReadyState;
        public ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
        /// <summary>
        /// Filled by AddToErrorList only for nonzero error codes and emptied by OnReset.
        /// CreateRecord prints it only when it holds entries.
        /// </summary>
        public ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
        /// <summary>
        /// Holds the error entry most recently added to ErrorList.
        /// </summary>
        private IInMotionTestError ErrorData;
        /// <summary>
        /// Cleared at the start of every DoTestAsync, so it only holds data from the latest pump
        /// test, and that is what CreateRecord writes.
        /// </summary>
        public ObservableCollection<PumpTestResult> PumpTestResults = new ObservableCollection<PumpTestResult>();
        private IRecordService _recordService;
        /// <summary>
        /// Set in OnInitializeAsync and read for the software version in CreateRecord, so a record
        /// needs initialization to have completed.
        /// </summary>
        private InMotionInstrumentInfo _instrumentInfo;
        /// <summary>
        /// Each read builds new option objects through CreateOptions.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return CreateOptions(); }
        }

        public override string Name
        {
            get { return InMotionText.PumpTestTitle; }
        }

        /// <summary>
        /// Stays null until OnReset builds it. Checklist returns it, and SetResult and DeleteResult
        /// iterate it, so those need OnReset to have run.
        /// </summary>
        private ChecklistItem[] _items;
        private readonly IInMotionCommunication _inMotionCommunication;
        private bool _hasFunctionBoard1;
        private bool _hasFunctionBoard2;
        private uint _functionOptionCounter;
        private string _deviceMessage;

        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        /// <summary>
        /// Returns a new array on every call, so checklist items never share option objects and
        /// checking an option on one pump leaves the others alone. N/A is the preset choice.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption()
                {
                    Name = Text.ChecklistResultPass,
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption()
                {
                    Name = Text.ChecklistResultFail,
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption()
                {
                    Name = Text.NA,
                    RelatedResult = ExecutorResult.NotAvailable,
                    IsChecked = true
                }
            };
        }
        
        /// <summary>
        /// Set by DoTestAsync when a test reports an error, as the error message and detail joined
        /// by a space. It raises a change notification for the bound view.
        /// </summary>
        public string DeviceMessage
        {
            get { return _deviceMessage; }
            set
            {
                _deviceMessage = value;
                RaisePropertyChanged("DeviceMessage");
            }
        }

        /// <summary>
        /// Only the methods here change it. Each change raises a notification, so a bound view can
        /// follow ready, started, running, failed and reset phases.
        /// </summary>
        public PumpsTestState ActPumpsTestState
        {
            get { return _actPumpsTestState; }
            private set
            {
                _actPumpsTestState = value;
                RaisePropertyChanged("ActPumpsTestState");
            }
        }

        /// <summary>
        /// Read from the instrument in OnInitializeAsync. In OnReset it adds items for two more
        /// pumps.
        /// </summary>
        public bool HasFunctionBoard1
        {
            get { return _hasFunctionBoard1; }
            private set
            {
                _hasFunctionBoard1 = value;
                RaisePropertyChanged("HasFunctionBoard1");
            }
        }

        public bool HasFunctionBoard2
        {
            get { return _hasFunctionBoard2; }
            private set
            {
                _hasFunctionBoard2 = value;
                RaisePropertyChanged("HasFunctionBoard2");
            }
        }

        /// <summary>
        /// Holds the function board counter read from the instrument during initialization, exposed
        /// for binding.
        /// </summary>
        public uint FunctionOptionCounter
        {
            get { return _functionOptionCounter; }
            private set
            {
                _functionOptionCounter = value;
                RaisePropertyChanged("FunctionOptionCounter");
            }
        }

        /// <summary>
        /// Called after a Start method to run that pump's test, or otherwise to close the activity.
        /// </summary>
        public async Task Proceed()
        {
            if (ActPumpsTestState == PumpsTestState.Pump1TestStartedState
                || ActPumpsTestState == PumpsTestState.Pump2TestStartedState
                || ActPumpsTestState == PumpsTestState.Pump3TestStartedState
                || ActPumpsTestState == PumpsTestState.Pump4TestStartedState
                || ActPumpsTestState == PumpsTestState.Pump5TestStartedState
                || ActPumpsTestState == PumpsTestState.Pump6TestStartedState)
            {
                await RunPumpTestAsync();
            }
            else
            {
                // Any other state (Ready, Running, Failed or ResetMechanics) ends the activity.
                // State is set to Finished before Finish is awaited.
                State = ChecklistActivityState.Finished;
                await Finish();
            }
        }

        /// <summary>
        /// Rebuilds the checklist from the board flags as they stand when it runs. If it runs
        /// before OnInitializeAsync has read them, both flags are still false and only the two base
        /// pumps get items.
        /// </summary>
        protected override void OnReset()
        {
            var itemList = new List<ChecklistItem>();
            itemList.Add(new ChecklistItem("", "Pump1Test", "InMotion:Pump1TestResultReturnedFromInstrument", CreateOptions()));
            itemList.Add(new ChecklistItem("", "Pump2Test", "InMotion:Pump2TestResultReturnedFromInstrument", CreateOptions()));
            // Board 1 adds Pump3Test and Pump4Test. Without either board the list holds Pump1Test
            // and Pump2Test only.
            if (HasFunctionBoard1)
            {
                itemList.Add(new ChecklistItem("", "Pump3Test", "InMotion:Pump3TestResultReturnedFromInstrument", CreateOptions()));
                itemList.Add(new ChecklistItem("", "Pump4Test", "InMotion:Pump4TestResultReturnedFromInstrument", CreateOptions()));
            }
            if (HasFunctionBoard2)
            {
                // Board 2's pumps take the next free ids. With both boards they become Pump5Test
                // and Pump6Test. With only board 2 they become Pump3Test and Pump4Test, so the ids
                // run 1 to 4 with no gap.
                if (HasFunctionBoard1)
                {
                    itemList.Add(new ChecklistItem("", "Pump5Test", "InMotion:Pump5TestResultReturnedFromInstrument", CreateOptions()));
                    itemList.Add(new ChecklistItem("", "Pump6Test", "InMotion:Pump6TestResultReturnedFromInstrument", CreateOptions()));
                }
                else
                {
                    itemList.Add(new ChecklistItem("", "Pump3Test", "InMotion:Pump3TestResultReturnedFromInstrument", CreateOptions()));
                    itemList.Add(new ChecklistItem("", "Pump4Test", "InMotion:Pump4TestResultReturnedFromInstrument", CreateOptions()));
                }
            }
            // Replacing the array also drops all earlier option choices, because every item got
            // fresh options from CreateOptions.
            _items = itemList.ToArray();
            // Errors from earlier runs are cleared so the next record only lists errors from this
            // pass.
            ErrorList.Clear();
            base.OnReset();
        }
        /// <summary>
        /// The base activity starts in the Started state with the record service. The service is
        /// also kept here because CreateRecord uses it directly.
        /// </summary>
        public PumpsTestActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
        }

        /// <summary>
        /// The mechanics reset is awaited before the base cancellation runs, so the instrument is
        /// returned to its reset state first.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            await ResetMechanicsAsync();
            await base.OnCancelAsync();
        }

        /// <summary>
        /// Caches the board flags, board counter and instrument info before base initialization,
        /// which may trigger OnReset. The first three queries observe the activity's own
        /// CancellationTokenSource; the info query observes the token passed in.
        /// </summary>
        protected override async Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
        {
            HasFunctionBoard1 = await _inMotionCommunication.HasFunctionBoard1Async(CancellationTokenSource.Token);
            HasFunctionBoard2 = await _inMotionCommunication.HasFunctionBoard2Async(CancellationTokenSource.Token);
            FunctionOptionCounter = await _inMotionCommunication.GetFunctionBoardCounterAsync(CancellationTokenSource.Token);
            _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(System.Threading.CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// Activation is refused by throwing ConnectionRequiredException unless the core reports
        /// Connected. The check comes before base activation, so nothing is activated on a dropped
        /// link.
        /// </summary>
        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Runs one pump test. It shows state as running, executes the method, beeps, logs any
        /// error, checks Pass or Fail on the item named by test, fills PumpTestResults and ends in
        /// ReadyState or errorState.
        /// </summary>
        private async Task DoTestAsync(PumpsTestState state, string test, string errorText, InMotionMethods method, PumpsTestState errorState)
        {
            ActPumpsTestState = state;
            PumpTestResults.Clear();
            // ExecuteMethod returns object, and pump test methods yield InMotionPumpResults, hence
            // the cast.
            var result = (InMotionPumpResults)await ExecuteMethod(method);
            await ExecuteMethod(InMotionMethods.Beep);
            AddToErrorList(errorText, result.error);
            // Error code 0 checks the Pass option of the item whose identifier equals test; any
            // other code checks Fail.
            SetResult(result.error.errorCode == 0 ? ExecutorResult.Passed : ExecutorResult.Failed, test);

            // Tolerances are fetched from the instrument after each test rather than cached.
            var tolerances = await _inMotionCommunication.GetTolerances(CancellationTokenSource.Token);
            var pumpTestResult = new PumpTestResult();

            pumpTestResult.ParameterDescription = string.Format(InMotionText.VoltageAtChannel, InMotionText.PumpA, InMotionText.Zero);
            // Raw readings are scaled by 0.001 and shown with one decimal. For example, 12345
            // becomes 12.3 followed by the volt unit.
            pumpTestResult.ValueString = $"{result.voltageA0*0.001:0.0} {InMotionText.VoltUnit}";
            // Bounds use the same scaling. For example, a min of 11500 and a max of 12500 give
            // "11.5 ... 12.5" plus the unit.
            pumpTestResult.ToleranceCriterionString = $"{tolerances.pumpa0_min * 0.001:0.0} ... {tolerances.pumpa0_max * 0.001:0.0} {InMotionText.VoltUnit}";
            // Takes the instrument's own success flag for this channel rather than comparing the
            // value with the tolerances here.
            pumpTestResult.PastFailedStatus = result.voltageA0_success;
            PumpTestResults.Add(pumpTestResult);

            pumpTestResult.ParameterDescription = string.Format(InMotionText.VoltageAtChannel, InMotionText.PumpA, InMotionText.Fifty);
            pumpTestResult.ValueString = $"{result.voltageA50*0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.ToleranceCriterionString = $"{tolerances.pumpa50_min * 0.001:0.0} ... {tolerances.pumpa50_max * 0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.PastFailedStatus = result.voltageA50_success;
            PumpTestResults.Add(pumpTestResult);

            pumpTestResult.ParameterDescription = string.Format(InMotionText.VoltageAtChannel, InMotionText.PumpA, InMotionText.Hundred);
            pumpTestResult.ValueString = $"{result.voltageA100*0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.ToleranceCriterionString = $"{tolerances.pumpa100_min * 0.001:0.0} ... {tolerances.pumpa100_max * 0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.PastFailedStatus = result.voltageA100_success;
            PumpTestResults.Add(pumpTestResult);

            // Channel B is read at 0 and 100 only. Channels A and the reversible one are also read
            // at 50.
            pumpTestResult.ParameterDescription = string.Format(InMotionText.VoltageAtChannel, InMotionText.PumpB, InMotionText.Zero);
            pumpTestResult.ValueString = $"{result.voltageB0*0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.ToleranceCriterionString = $"{tolerances.pumpb0_min * 0.001:0.0} ... {tolerances.pumpb0_max * 0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.PastFailedStatus = result.voltageB0_success;
            PumpTestResults.Add(pumpTestResult);

            pumpTestResult.ParameterDescription = string.Format(InMotionText.VoltageAtChannel, InMotionText.PumpB, InMotionText.Hundred);
            pumpTestResult.ValueString = $"{result.voltageB100*0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.ToleranceCriterionString = $"{tolerances.pumpb100_min * 0.001:0.0} ... {tolerances.pumpb100_max * 0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.PastFailedStatus = result.voltageB100_success;
            PumpTestResults.Add(pumpTestResult);

            pumpTestResult.ParameterDescription = string.Format(InMotionText.VoltageAtChannel, InMotionText.Reversible, InMotionText.Zero);
            pumpTestResult.ValueString = $"{result.voltageSPR0*0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.ToleranceCriterionString = $"{tolerances.pumpspr0_min * 0.001:0.0} ... {tolerances.pumpspr0_max * 0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.PastFailedStatus = result.voltageSPR0_success;
            PumpTestResults.Add(pumpTestResult);

            pumpTestResult.ParameterDescription = string.Format(InMotionText.VoltageAtChannel, InMotionText.Reversible, InMotionText.Fifty);
            pumpTestResult.ValueString = $"{result.voltageSPR50*0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.ToleranceCriterionString = $"{tolerances.pumpspr50_min * 0.001:0.0} ... {tolerances.pumpspr50_max * 0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.PastFailedStatus = result.voltageSPR50_success;
            PumpTestResults.Add(pumpTestResult);

            pumpTestResult.ParameterDescription = string.Format(InMotionText.VoltageAtChannel, InMotionText.Reversible, InMotionText.Hundred);
            pumpTestResult.ValueString = $"{result.voltageSPR100*0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.ToleranceCriterionString = $"{tolerances.pumpspr100_min * 0.001:0.0} ... {tolerances.pumpspr100_max * 0.001:0.0} {InMotionText.VoltUnit}";
            pumpTestResult.PastFailedStatus = result.voltageSPR100_success;
            PumpTestResults.Add(pumpTestResult);

            // On success the activity returns to ReadyState, so another pump can be started.
            if (result.error.errorCode == 0)
            {
                ActPumpsTestState = PumpsTestState.ReadyState;
            }
            else
            {
                // On failure the device text is shown and errorState is set. RunPumpTestAsync
                // passes PumpTestFailedState here.
                DeviceMessage = result.error.errorMessage + " " + result.error.errorDetail;
                ActPumpsTestState = errorState;
            }
        }

        /// <summary>
        /// Puts pump 1's item back to N/A and marks it started. The test runs only when Proceed is
        /// called next; Start methods 2 to 6 follow the same pattern.
        /// </summary>
        public async Task StartPump1TestAsync()
        {
            DeleteResult("Pump1Test");
            ActPumpsTestState = PumpsTestState.Pump1TestStartedState;
            // Completes synchronously; it only lets the method stay async and awaitable.
            await Task.FromResult(0);
        }

        public async Task StartPump2TestAsync()
        {
            DeleteResult("Pump2Test");
            ActPumpsTestState = PumpsTestState.Pump2TestStartedState;
            await Task.FromResult(0);
        }

        public async Task StartPump3TestAsync()
        {
            DeleteResult("Pump3Test");
            ActPumpsTestState = PumpsTestState.Pump3TestStartedState;
            await Task.FromResult(0);
        }

        public async Task StartPump4TestAsync()
        {
            DeleteResult("Pump4Test");
            ActPumpsTestState = PumpsTestState.Pump4TestStartedState;
            await Task.FromResult(0);
        }

        public async Task StartPump5TestAsync()
        {
            DeleteResult("Pump5Test");
            ActPumpsTestState = PumpsTestState.Pump5TestStartedState;
            await Task.FromResult(0);
        }

        public async Task StartPump6TestAsync()
        {
            DeleteResult("Pump6Test");
            ActPumpsTestState = PumpsTestState.Pump6TestStartedState;
            await Task.FromResult(0);
        }

        /// <summary>
        /// Maps the current started state to the item identifier, the error label and the
        /// instrument method, then runs them in DoTestAsync.
        /// </summary>
        private async Task RunPumpTestAsync()
        {
            string test = "";
            string errorText = "";
            // Idle and the empty strings stay only if the state matches none of the six cases,
            // which Proceed prevents by checking the same six states.
            var method = InMotionMethods.Idle;
            switch (ActPumpsTestState)
            {
                case PumpsTestState.Pump1TestStartedState:
                    test = "Pump1Test";
                    errorText = InMotionText.Pump1Test;
                    method = InMotionMethods.RunPump1Test;
                    break;
                case PumpsTestState.Pump2TestStartedState:
                    test = "Pump2Test";
                    errorText = InMotionText.Pump2Test;
                    method = InMotionMethods.RunPump2Test;
                    break;
                case PumpsTestState.Pump3TestStartedState:
                    test = "Pump3Test";
                    errorText = InMotionText.Pump3Test;
                    method = InMotionMethods.RunPump3Test;
                    break;
                case PumpsTestState.Pump4TestStartedState:
                    test = "Pump4Test";
                    errorText = InMotionText.Pump4Test;
                    method = InMotionMethods.RunPump4Test;
                    break;
                case PumpsTestState.Pump5TestStartedState:
                    test = "Pump5Test";
                    errorText = InMotionText.Pump5Test;
                    method = InMotionMethods.RunPump5Test;
                    break;
                case PumpsTestState.Pump6TestStartedState:
                    test = "Pump6Test";
                    errorText = InMotionText.Pump6Test;
                    method = InMotionMethods.RunPump6Test;
                    break;
            }

            await DoTestAsync(PumpsTestState.PumpTestRunningState, test, errorText, method,
                PumpsTestState.PumpTestFailedState);
        }

        /// <summary>
        /// Resets the instrument mechanics, logs any reported error and returns to ReadyState. Also
        /// called from OnCancelAsync.
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
            try
            {
                ActPumpsTestState = PumpsTestState.ResetMechanicsState;
                var errorDescr = InMotionText.ResetMechanics;
                // For ResetMechanics the executor result is cast to InMotionError, unlike the pump
                // methods, which return InMotionPumpResults.
                var err = await ExecuteMethod(InMotionMethods.ResetMechanics);
                AddToErrorList(errorDescr, (InMotionError)err);
                ActPumpsTestState = PumpsTestState.ReadyState;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs the instrument method on the thread pool through a SynchronousExecutor built over a
        /// new InMotionCommunication for the core. It shares the activity's
        /// CancellationTokenSource, so cancelling the activity also cancels the call. Callers cast
        /// the returned object to the type the method produces.
        /// </summary>
        private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
        {
            return await Task.Run(async () => await new SynchronousExecutor(new InMotionCommunication(_core), inMotionMethod, CancellationTokenSource).Execute(0), CancellationTokenSource.Token);
        }

        /// <summary>
        /// Checks the option whose RelatedResult matches result on the item with the given
        /// identifier. Other options on that item are not unchecked here.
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
        /// Checks the N/A option of the given item, found by comparing its display name with
        /// Text.NA rather than by RelatedResult.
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
        /// Adds a row to ErrorList only when the code is nonzero. Empty message, source or detail
        /// text is replaced by "-", so an error with code 5 and no message gives the fields "5" and
        /// "-".
        /// </summary>
        private void AddToErrorList(string test, InMotionError error)
        {
            if (error.errorCode == 0)
                return;

            ErrorData = new InMotionTestError
            {
                ItemText1 = test,
                ItemText2 = error.errorCode.ToString(),
                ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-",
                ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-",
                ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-"
            };
            ErrorList.Add(ErrorData);
        }

        /// <summary>
        /// Order matters: the record is started, one formatted part is built and appended, the
        /// record is finished, and only then is the customer report entry created.
        /// </summary>
        protected override void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);
            FormattedResult part = new FormattedResult();
            // The software version comes from the instrument info read during initialization.
            part.AppendTableRow(new TableRow { Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion } });
            part.AppendTitle(new Title { Key = "Base:Results" });
            AppendChecklistTable(part);
            AppendRemarks(part);

            // The device error section, title included, appears only when at least one nonzero
            // error was logged since the last reset.
            if (ErrorList.Count > 0)
            { 
                part.AppendTitle(new Title { Key = "InMotion:DeviceErrorStatus" });
                try
                {
                    foreach (IInMotionTestError error in ErrorList)
                    {
                        part.AppendTableRow(new TableRow
                        {
                            Values = new[]
                            {
                                error.ItemText1,
                                InMotionText.Code + ": " + error.ItemText2,
                                InMotionText.Message + ": " + error.ItemText3,
                                InMotionText.Source + ": " + error.ItemText4,
                                InMotionText.Detail + ": " + error.ItemText5
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                }
            }
            try
            {
                // The raw data title is always written. Its rows come from the latest test only,
                // because DoTestAsync clears the list first.
                part.AppendTitle(new Title { Key = "InMotion:RawData" });
                foreach (var testresult in PumpTestResults)
                {
                    part.AppendTableRow(new TableRow
                    {
                        Values = new[]
                        {
                            InMotionText.Parameter + ": " + testresult.ParameterDescription,
                            InMotionText.MeasuredValue + ": " + testresult.ValueString,
                            InMotionText.CriterionTolerance + ": " + testresult.ToleranceCriterionString,
                            InMotionText.Passed + ": " + testresult.PastFailedStatus
                        }
                    });
                }
            }
            catch (Exception ex)
            {
            }

            _recordService.AppendPart(part);

            _recordService.FinishRecord();
            
            CreateCustomerReportEntry();
        }
    }
}
