/*
 * Runs four cover-up tests on a connected instrument as a checklist and records their outcome. A
 * Start method resets one item to N/A and moves the state machine into that test's started state.
 * Proceed then either runs the matching test or, in any other state, finishes the activity. Each
 * test executes an instrument method, marks the checklist item Passed or Failed, logs any device
 * error and fills the raw voltage rows shown to the user. CreateRecord later reads the instrument
 * info fetched at activation, the checklist, ErrorList and CoverUpTestResults, so it depends on
 * activation having run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.CoverUps
{
    public class CoverUpsTestActivity : InMotionChecklistBaseActivity
    {
        /// <summary>
        /// Not written by any method shown here.
        /// </summary>
        public readonly ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
        /// <summary>
        /// Filled by AddToErrorList only for nonzero error codes, and emptied on reset;
        /// CreateRecord prints a device-error section only when it holds entries.
        /// </summary>
        public readonly ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
        private readonly ICore _core;
        private IInMotionTestError ErrorData;
        private ChecklistItem[] _items;
        private readonly SubDeviceDetection _subDeviceDetection;
        private IRecordService _recordService;
        private InMotionInstrumentInfo _instrumentInfo;
        private readonly IInMotionCommunication _inMotionCommunication;
        /// <summary>
        /// Set on activation from the sub-device detection.
        /// </summary>
        public uint FunctionBoardsCounter;
        /// <summary>
        /// Cleared at the start of every test run, so it only ever holds the rows of the most
        /// recent test.
        /// </summary>
        public ObservableCollection<CoverUpTestResult> CoverUpTestResults = new ObservableCollection<CoverUpTestResult>();
        private string _deviceMessage;

        /// <summary>
        /// Builds a new option array on every read, with N/A checked by default.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public override string Name => InMotionText.CoverUpTestTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        private static IChecklistItemOption[] CreateOptions()
        {
            return new[]
            {
                new ChecklistItemOption {Name = Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption {Name = Text.NA, RelatedResult = ExecutorResult.NotAvailable, IsChecked = true}
            };
        }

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
        /// Drives the test flow: ReadyState means idle, a CoverUpNTestStartedState means a test is
        /// queued for Proceed, and the other values mark a running, failed or resetting step.
        /// </summary>
        private CoverUpsTestState _actCoverUpsTestState = CoverUpsTestState.ReadyState;

        public CoverUpsTestState ActCoverUpsTestState
        {
            get { return _actCoverUpsTestState; }
            set
            {
                _actCoverUpsTestState = value;
                RaisePropertyChanged(nameof(ActCoverUpsTestState));
            }
        }

        /// <summary>
        /// Single entry point for the next step: a queued test is run and the method returns
        /// without finishing, so the user can start another test afterwards.
        /// </summary>
        public async Task Proceed()
        {
            if (ActCoverUpsTestState == CoverUpsTestState.CoverUp1TestStartedState ||
                ActCoverUpsTestState == CoverUpsTestState.CoverUp2TestStartedState ||
                ActCoverUpsTestState == CoverUpsTestState.CoverUp3TestStartedState ||
                ActCoverUpsTestState == CoverUpsTestState.CoverUp4TestStartedState)
            {
                await RunCoverUpTestAsync();
                return;
            }
            // Any state other than the four started states ends the activity, including ReadyState
            // after a test has completed.
            State = ChecklistActivityState.ReadyToFinish;
            await Finish();
        }

        protected override void OnReset()
        {
            // Identifiers must match the strings used by the Start methods, RunCoverUpTestAsync,
            // SetResult and DeleteResult, or results will not land on any item.
            _items = new[]
            {
                new ChecklistItem("A", "CoverUp1Test",
                    "InMotion:CoverUp1TestResultReturnedFromInstrument", CreateOptions(), false, null),
                new ChecklistItem("B", "CoverUp2Test",
                    "InMotion:CoverUp2TestResultReturnedFromInstrument", CreateOptions(), false, null),
                new ChecklistItem("C", "CoverUp3Test",
                    "InMotion:CoverUp3TestResultReturnedFromInstrument", CreateOptions(), false, null),
                new ChecklistItem("D", "CoverUp4Test",
                    "InMotion:CoverUp4TestResultReturnedFromInstrument", CreateOptions(), false, null)
            };
            ErrorList.Clear();
            base.OnReset();
        }

        /// <summary>
        /// Starts in ChecklistActivityState.Started.
        /// </summary>
        public CoverUpsTestActivity(IRecordService recordService, ICore core, SubDeviceDetection subDeviceDetection,
            IInMotionCommunication inMotionCommunication) : base(ChecklistActivityState.Started, recordService)
        {
            _subDeviceDetection = subDeviceDetection;
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
        }

        protected override async Task OnCancelAsync()
        {
            await base.OnCancelAsync();
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Runs before the base activation hook completes.
            FunctionBoardsCounter = await _subDeviceDetection.GetOptionBoardCounter(CancellationTokenSource);
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Activation fails fast with ConnectionRequiredException when the core is not
            // connected, so no instrument call is made offline.
            if (_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();

            // Stored for CreateRecord, which reads the software version from it.
            _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Runs one instrument test and turns its reply into checklist, error and raw-data output;
        /// state is the value shown while running and errorState the value set when the device
        /// reports an error.
        /// </summary>
        private async Task DoTestAsync(CoverUpsTestState state, string test, string errorText,
            InMotionMethods method, CoverUpsTestState errorState)
        {
            ActCoverUpsTestState = state;
            // Cleared before the call, so a failing call leaves no stale rows from an earlier
            // test.
            CoverUpTestResults.Clear();
            // The executor result is cast directly to InMotionCoverUpResults, so the method passed
            // in must return that type.
            var result = (InMotionCoverUpResults) await ExecuteMethod(method);
            AddToErrorList(errorText, result.error);
            // A zero error code marks the item Passed; any other code marks it Failed.
            SetResult(result.error.errorCode == 0 ? ExecutorResult.Passed : ExecutorResult.Failed, test);

            // Beep runs after the test, whatever its outcome.
            await ExecuteMethod(InMotionMethods.Beep);
            
            // Tolerance limits are fetched fresh on every run and used only to format the
            // criterion text.
            var tolerances = await _inMotionCommunication.GetTolerances(CancellationTokenSource.Token);

            var tmpItem = new CoverUpTestResult();

            tmpItem.ParameterDescription = InMotionText.LiftMagnetOff;
            // Raw readings are scaled by 0.001 and shown with one decimal in the volt unit, e.g.
            // 12340 becomes 12.34 and is displayed as "12.3".
            tmpItem.ValueString = $"{(result.voltageHMoff * 0.001):0.0}" + $" {InMotionText.VoltUnit}";
            tmpItem.ToleranceCriterionString = $"{(tolerances.coverUpOff_min * 0.001):0.0}" + $" ... " +
                                               $"{(tolerances.coverUpOff_max * 0.001):0.0}" +
                                               $" {InMotionText.VoltUnit}";
            // The pass flag comes from the instrument's own per-reading success field, not from
            // comparing against the tolerances.
            tmpItem.PastFailedStatus = result.voltageHMoff_success;
            CoverUpTestResults.Add(tmpItem);

            tmpItem.ParameterDescription = InMotionText.LiftMagnetOn;
            tmpItem.ValueString = $"{(result.voltageHMon * 0.001):0.0}" + $" {InMotionText.VoltUnit}";
            tmpItem.ToleranceCriterionString = $"{(tolerances.coverUpHm_min * 0.001):0.0}" + $" ... " +
                                               $"{(tolerances.coverUpHm_max * 0.001):0.0}" + $" {InMotionText.VoltUnit}";
            tmpItem.PastFailedStatus = result.voltageHMon_success;
            CoverUpTestResults.Add(tmpItem);

            tmpItem.ParameterDescription = InMotionText.ElectroMagnetOff;
            tmpItem.ValueString = $"{(result.voltageEMoff * 0.001):0.0}" + $" {InMotionText.VoltUnit}";
            // Both off readings share the coverUpOff limits, while the on readings use separate Hm
            // and Em limits.
            tmpItem.ToleranceCriterionString = $"{(tolerances.coverUpOff_min * 0.001):0.0}" + $" ... " +
                                               $"{(tolerances.coverUpOff_max * 0.001):0.0}" +
                                               $" {InMotionText.VoltUnit}";
            tmpItem.PastFailedStatus = result.voltageEMoff_success;
            CoverUpTestResults.Add(tmpItem);

            tmpItem.ParameterDescription = InMotionText.ElectroMagnetOn;
            tmpItem.ValueString = $"{(result.voltageEMon * 0.001):0.0}" + $" {InMotionText.VoltUnit}";
            tmpItem.ToleranceCriterionString = $"{(tolerances.coverUpEm_min * 0.001):0.0}" + $" ... " +
                                               $"{(tolerances.coverUpEm_max * 0.001):0.0}" + $" {InMotionText.VoltUnit}";
            tmpItem.PastFailedStatus = result.voltageEMon_success;
            CoverUpTestResults.Add(tmpItem);

            // On error the device message and detail are shown and the state stays in errorState
            // instead of returning to ReadyState.
            if (result.error.errorCode == 0)
                ActCoverUpsTestState = CoverUpsTestState.ReadyState;
            else
            {
                DeviceMessage = result.error.errorMessage + " " + result.error.errorDetail;
                ActCoverUpsTestState = errorState;
            }
        }

        /// <summary>
        /// Only queues the test; nothing runs on the instrument until Proceed is called.
        /// </summary>
        public async Task StartCoverUp1TestAsync()
        {
            DeleteResult("CoverUp1Test");
            ActCoverUpsTestState = CoverUpsTestState.CoverUp1TestStartedState;
            // Completes synchronously; the await only satisfies the async signature.
            await Task.FromResult(0);
        }

        public async Task StartCoverUp2TestAsync()
        {
            DeleteResult("CoverUp2Test");
            ActCoverUpsTestState = CoverUpsTestState.CoverUp2TestStartedState;
            await Task.FromResult(0);
        }

        public async Task StartCoverUp3TestAsync()
        {
            DeleteResult("CoverUp3Test");
            ActCoverUpsTestState = CoverUpsTestState.CoverUp3TestStartedState;
            await Task.FromResult(0);
        }

        public async Task StartCoverUp4TestAsync()
        {
            DeleteResult("CoverUp4Test");
            ActCoverUpsTestState = CoverUpsTestState.CoverUp4TestStartedState;
            await Task.FromResult(0);
        }

        /// <summary>
        /// Maps the queued started state to its checklist identifier, display text and instrument
        /// method, then runs the test with CoverUpTestRunningState as the in-progress state.
        /// </summary>
        private async Task RunCoverUpTestAsync()
        {
            var identifier = "";
            var information = "";
            var method = InMotionMethods.Idle;
            switch (ActCoverUpsTestState)
            {
                case CoverUpsTestState.CoverUp1TestStartedState:
                    identifier = "CoverUp1Test";
                    information = InMotionText.CoverUp1Test;
                    method = InMotionMethods.RunCoverUp1Test;
                    break;
                case CoverUpsTestState.CoverUp2TestStartedState:
                    identifier = "CoverUp2Test";
                    information = InMotionText.CoverUp2Test;
                    method = InMotionMethods.RunCoverUp2Test;
                    break;
                case CoverUpsTestState.CoverUp3TestStartedState:
                    identifier = "CoverUp3Test";
                    information = InMotionText.CoverUp3Test;
                    method = InMotionMethods.RunCoverUp3Test;
                    break;
                case CoverUpsTestState.CoverUp4TestStartedState:
                    identifier = "CoverUp4Test";
                    information = InMotionText.CoverUp4Test;
                    method = InMotionMethods.RunCoverUp4Test;
                    break;
                // Unreachable from Proceed, which calls this only in the four started states.
                default:
                    break;
            }

            await DoTestAsync(CoverUpsTestState.CoverUpTestRunningState, identifier, information, method,
                CoverUpsTestState.CoverUpTestFailedState);
        }

        /// <summary>
        /// Moves the mechanics to their reset position and logs any device error under the reset
        /// title.
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
            try
            {
                ActCoverUpsTestState = CoverUpsTestState.ResetMechanicsState;
                var testName = InMotionText.ResetMechanics;
                var result = await ExecuteMethod(InMotionMethods.ResetMechanics);
                // The executor result is cast directly to InMotionError here.
                AddToErrorList(testName, (InMotionError) result);
                ActCoverUpsTestState = CoverUpsTestState.ReadyState;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each call builds a new InMotionCommunication over the shared core and runs a
        /// SynchronousExecutor on a thread-pool thread, so the caller does not block; the
        /// activity's CancellationTokenSource both cancels the task start and is passed to the
        /// executor.
        /// </summary>
        private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
        {
            return await Task.Run(async () =>
                    {
                        var core = new InMotionCommunication(_core);
                        var subject = new SynchronousExecutor(core, inMotionMethod, CancellationTokenSource);
                        return await subject.Execute(0);
                    },
                    CancellationTokenSource.Token);
        }
        
        /// <summary>
        /// Checks every option of the matching item whose RelatedResult equals result; it does not
        /// itself uncheck the other options.
        /// </summary>
        private void SetResult(ExecutorResult result, string testIdentifier)
        {
            foreach (var checklistItem in Checklist)
            {
                if (checklistItem.Identifier == testIdentifier)
                    foreach (var option in checklistItem.Options)
                    {
                        if (option.RelatedResult == result)
                        {
                            option.IsChecked = true;
                        }
                    }
            }
        }

        /// <summary>
        /// Puts the item back to N/A before a rerun, so an aborted test does not keep its earlier
        /// pass or fail.
        /// </summary>
        private void DeleteResult(string testIdentifier)
        {
            foreach (var checklistItem in Checklist)
            {
                if (checklistItem.Identifier == testIdentifier)
                    foreach (var option in checklistItem.Options)
                    {
                        // Matches on the option's display name rather than its RelatedResult.
                        if (option.Name == Text.NA)
                        {
                            option.IsChecked = true;
                        }
                    }
            }
        }

        /// <summary>
        /// Adds one row per device error, keeping the test title, code, message, source and detail.
        /// </summary>
        private void AddToErrorList(string test, InMotionError error)
        {
            // A zero code means no error, so nothing is recorded.
            if (error.errorCode == 0) return;

            ErrorData = new InMotionTestError();
            ErrorData.ItemText1 = test;
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText2 = error.errorCode.ToString();
            // Empty text fields are replaced by "-" so every column of the record has a value.
            ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
            ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
            ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";
            ErrorList.Add(ErrorData);
        }

        /// <summary>
        /// Writes the record in a fixed order: software version, results title, checklist table,
        /// remarks, device errors if any, then raw data.
        /// </summary>
        protected override void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);

            var formattedResult = new FormattedResult();
            // _instrumentInfo is only set in OnActivateAsync, so this row needs activation to have
            // completed.
            formattedResult.AppendTableRow(new TableRow
            {
                Values = new[]
                {
                    InMotionText.SwVersion,
                    _instrumentInfo.softwareVersion
                    
                }
            });
            
            formattedResult.AppendTitle(new Title {Key = "Base:Results"});
            AppendChecklistTable(formattedResult);
            AppendRemarks(formattedResult);
            if (ErrorList.Count > 0)
            {
                formattedResult.AppendTitle(new Title {Key = "InMotion:DeviceErrorStatus"});
                try
                {
                    foreach (var item in ErrorList)
                        formattedResult.AppendTableRow(new TableRow
                        {
                            Values = new[]
                            {
                                item.ItemText1,
                                InMotionText.Code + ": " + item.ItemText2,
                                InMotionText.Message + ": " + item.ItemText3,
                                InMotionText.Source + ": " + item.ItemText4,
                                InMotionText.Detail + ": " + item.ItemText5
                            }
                        });
                }
                catch (Exception)
                {
                }
            }

            try
            {
                formattedResult.AppendTitle(new Title {Key = "InMotion:RawData"});
                // Only the rows of the last test run appear, since each run clears the collection.
                foreach (var item in CoverUpTestResults)
                    formattedResult.AppendTableRow(new TableRow
                    {
                        Values = new[]
                        {

                            InMotionText.Parameter + ": " + item.ParameterDescription,
                            InMotionText.MeasuredValue + ": " + item.ValueString,
                            InMotionText.CriterionTolerance + ": " + item.ToleranceCriterionString,
                            InMotionText.Passed + ": " + item.PastFailedStatus
                        }
                    });
            }
            catch (Exception)
            {
            }

            
            // The whole formatted result is appended as one part before the record is closed.
            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord();
            // Runs after the record is finished.
            CreateCustomerReportEntry();
        }
    }
}
