/*
 * Drives four barcode and smart-sample reader checks on an InMotion device as a checklist
 * activity, then writes their results and any device errors into a record. The caller first
 * selects a test with one of the Start methods, which sets a "started" state. It then calls
 * Proceed, which runs the selected test through DoTestAsync and ExecuteMethod and ticks the Pass
 * or Fail option of the matching checklist item. A Proceed call in any other state resets the
 * mechanics and finishes the activity. State changes raise property notifications so bound views
 * can track progress, and CreateRecord later reads the checklist, the error list and the
 * instrument info fetched at initialization.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Mechanics;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.BarcodeRfId
{
    public class BarcodeRfIdTestActivity : InMotionChecklistBaseActivity
    {
        private readonly ICore _core;
        /// <summary>
        /// Scratch holder that AddToErrorList overwrites for each error before adding it to
        /// ErrorList.
        /// </summary>
        private IInMotionTestError ErrorData;
        /// <summary>
        /// Starts in ReadyState; DoTestAsync and ResetMechanicsAsync return it here after each
        /// successful step.
        /// </summary>
        private BarcodeRfIdTestState _actBarcodeRfIdTestState = BarcodeRfIdTestState.ReadyState;
        private ChecklistItem[] _items;
        private readonly IRecordService _recordService;
        private readonly IInMotionCommunication _inMotionCommunication;
        private string _deviceMessage;
        public ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
        /// <summary>
        /// Filled only by AddToErrorList with non-zero error codes, cleared in OnReset, and printed
        /// by CreateRecord.
        /// </summary>
        public ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
        int _actProgressValue;


        /// <summary>
        /// Every read builds a fresh option array, so callers never share option objects with the
        /// checklist items.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        /// <summary>
        /// Builds three options: Pass mapped to Passed, Fail mapped to Failed, and N/A mapped to
        /// NotAvailable. N/A is pre-checked, so an item that was never run reads as N/A.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    Name = Text.ChecklistResultPass,
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption
                {
                    Name = Text.ChecklistResultFail,
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption
                {
                    Name = Text.NA,
                    RelatedResult = ExecutorResult.NotAvailable,
                    IsChecked = true
                }
            };
        }

        public override string Name
        {
            get { return InMotionText.OptionsTestsTitle; }
        }

        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        /// <summary>
        /// Fetched in OnInitializeAsync; CreateRecord reads its softwareVersion, so initialization
        /// has to run before a record is made.
        /// </summary>
        private inMotionService.InMotionInstrumentInfo _instrumentInfo;

        // Activity
        public BarcodeRfIdTestActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _recordService = recordService;
            _inMotionCommunication = inMotionCommunication;
        }

        /// <summary>
        /// Puts the mechanics back in place before the base cancel logic runs.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            await ResetMechanicsAsync();
            await base.OnCancelAsync();
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Refuses to start unless the core is connected, then resets the mechanics so every test
        /// starts from a known position.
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
        
        /// <summary>
        /// Runs the test whose "started" state was set by a Start method; the running state it
        /// enters no longer matches, so a second call does not repeat the test. Called in
        /// ReadyState, a failed state or any other state, it resets the mechanics, marks the
        /// activity ReadyToFinish and finishes it.
        /// </summary>
        public async Task Proceed()
        {
            if (ActBarcodeRfIdTestState == BarcodeRfIdTestState.BarcodeInnerTestStartedState)
            {
                await RunBarcodeTestInnerTestBAsync();
            }
            else if (ActBarcodeRfIdTestState == BarcodeRfIdTestState.BarcodeOuterTestStartedState)
            {
                await RunBarcodeTestOuterTestBAsync();    
            }
            else if (ActBarcodeRfIdTestState == BarcodeRfIdTestState.SmartSampleInnerTestStartedState)
            {
                await RunSmartSampleTestInnerTestAsync();
            }
            else if (ActBarcodeRfIdTestState == BarcodeRfIdTestState.SmartSampleOuterTestStartedState)
            {
                await RunSmartSampleTestOuterTestAsync();
            }
            else
            {
                await ResetMechanicsAsync();
                State = ChecklistActivityState.ReadyToFinish;
                await base.Finish();
            }

        }

        /// <summary>
        /// Rebuilds the four checklist items, each with its own options from CreateOptions, so a
        /// reset returns every test to N/A. It also clears the collected device errors.
        /// </summary>
        protected override void OnReset()
        {
            _items = new List<ChecklistItem>
            {
                new ChecklistItem("", "BarcodeOuterTest", "InMotion:BarcodeTestOuterResult", CreateOptions()),
                new ChecklistItem("", "BarcodeInnerTest", "InMotion:BarcodeTestInnerResult", CreateOptions()),
                new ChecklistItem("", "SmartSampleOuterTest", "InMotion:SmartSampleTestOuterResult", CreateOptions()),
                new ChecklistItem("", "SmartSampleInnerTest", "InMotion:SmartSampleTestInnerResult", CreateOptions()),
            }.ToArray();

            ErrorList.Clear();

            base.OnReset();
        }



       

        /////////////////////////////////// public properties ///////////////////////////////////

        public string DeviceMessage
        {
            get => _deviceMessage;
            set
            {
                _deviceMessage = value;
                RaisePropertyChanged(nameof(DeviceMessage));
            }
        }
        public BarcodeRfIdTestState ActBarcodeRfIdTestState
        {
            get
            {
                return _actBarcodeRfIdTestState;
            }
            set
            {
                _actBarcodeRfIdTestState = value;
                RaisePropertyChanged(nameof(ActBarcodeRfIdTestState));
            }
        }

        public int ActProgressValue
        {
            get => _actProgressValue;
            set
            {
                _actProgressValue = value;
                RaisePropertyChanged(nameof(ActProgressValue));
            } 
        }

        /// <summary>
        /// Shared body of the four tests. It shows the running state, executes the device method,
        /// logs any error, and ticks Pass or Fail on the item named by test. With errorCode 0 the
        /// item becomes Passed and the state goes back to ReadyState. With errorCode 5 it becomes
        /// Failed, DeviceMessage gets the message and detail joined by a space, and the state
        /// becomes the given failed state.
        /// </summary>
        private async Task DoTestAsync(BarcodeRfIdTestState state, string test, string errorText, InMotionMethods method, BarcodeRfIdTestState errorState)
        {
            ActBarcodeRfIdTestState = state;
            // These test methods return InMotionDataOptionResults, and the error is taken from its
            // error field.
            var error = ((InMotionDataOptionResults)await ExecuteMethod(method)).error;
            AddToErrorList(errorText, error);
            SetResult(error.errorCode == 0 ? ExecutorResult.Passed : ExecutorResult.Failed, test);
            if (error.errorCode == 0)
                ActBarcodeRfIdTestState = BarcodeRfIdTestState.ReadyState;
            else
            {
                DeviceMessage = error.errorMessage + " " + error.errorDetail;
                ActBarcodeRfIdTestState = errorState;
            }
        }

        /// <summary>
        /// Each of the four wrappers pairs a checklist identifier with its running state, error
        /// title, device method and failed state.
        /// </summary>
        private async Task RunSmartSampleTestOuterTestAsync()
        {
            await DoTestAsync(BarcodeRfIdTestState.SmartSampleOuterTestRunningState,
                "SmartSampleOuterTest", InMotionText.SmartSampleTestOuter, InMotionMethods.RunSmartSampleOuterTest,
                BarcodeRfIdTestState.SmartSampleOuterTestFailedState);
        }

        private async Task RunSmartSampleTestInnerTestAsync()
        {
            await DoTestAsync(BarcodeRfIdTestState.SmartSampleInnerTestRunningState,
                "SmartSampleInnerTest", InMotionText.SmartSampleTestInner, InMotionMethods.RunSmartSampleInnerTest,
                BarcodeRfIdTestState.SmartSampleInnerTestFailedState);
        }

        private async Task RunBarcodeTestOuterTestBAsync()
        {
            await DoTestAsync(BarcodeRfIdTestState.BarcodeOuterTestRunningState,
                "BarcodeOuterTest", InMotionText.BarcodeTestOuter, InMotionMethods.RunBarcodeOuterTest,
                BarcodeRfIdTestState.BarcodeOuterTestFailedState);
        }

        private async Task RunBarcodeTestInnerTestBAsync()
        {
            await DoTestAsync(BarcodeRfIdTestState.BarcodeInnerTestRunningState,
                "BarcodeInnerTest", InMotionText.BarcodeTestInner, InMotionMethods.RunBarcodeInnerTest,
                BarcodeRfIdTestState.BarcodeInnerTestFailedState);
        }

        /// <summary>
        /// Reselects N/A for the item so an earlier Pass or Fail is dropped, then marks the test as
        /// started; the test itself runs on the next Proceed.
        /// </summary>
        public async Task StartSmartSampleInnerTestAsync()
        {
            DeleteResult("SmartSampleInnerTest");
            ActBarcodeRfIdTestState = BarcodeRfIdTestState.SmartSampleInnerTestStartedState;
            await Task.FromResult(0);
        }

        public async Task StartSmartSampleOuterTestAsync()
        {
            DeleteResult("SmartSampleOuterTest");
            ActBarcodeRfIdTestState = BarcodeRfIdTestState.SmartSampleOuterTestStartedState;
            await Task.FromResult(0);
        }

        public async Task StartBarcodeOuterTestAsync()
        {
            DeleteResult("BarcodeOuterTest");
            ActBarcodeRfIdTestState = BarcodeRfIdTestState.BarcodeOuterTestStartedState;
            await Task.FromResult(0);
        }

        public async Task StartBarcodeInnerTestAsync()
        {
            DeleteResult("BarcodeInnerTest");
            ActBarcodeRfIdTestState = BarcodeRfIdTestState.BarcodeInnerTestStartedState;
            await Task.FromResult(0);
        }

        /// <summary>
        /// Shows ResetMechanicsState while the device resets. Any exception, including a failed
        /// cast of the result, is caught and dropped, and then the state stays at
        /// ResetMechanicsState instead of returning to ReadyState.
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
            try
            {
                ActBarcodeRfIdTestState = BarcodeRfIdTestState.ResetMechanicsState;
                var errorText = InMotionText.ResetMechanics;
                var error = await ExecuteMethod(InMotionMethods.ResetMechanics);
                // Unlike the test methods, the reset result is cast straight to InMotionError.
                AddToErrorList(errorText, (InMotionError)error);
                ActBarcodeRfIdTestState = BarcodeRfIdTestState.ReadyState;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs the device call on a thread-pool task tied to the activity's cancellation token.
        /// Each call builds its own InMotionCommunication from the core instead of using the
        /// injected one.
        /// </summary>
        private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
        {
            return await Task.Run(async () =>
            {
                var inMotionCommunication = new InMotionCommunication(_core);

                var executor = new SynchronousExecutor(
                    inMotionCommunication,
                    inMotionMethod,
                    CancellationTokenSource);

                var res = await executor.Execute(0);
                return res;
            }, CancellationTokenSource.Token);
        }

        /// <summary>
        /// Checks the option whose RelatedResult equals result on every item with the given
        /// identifier.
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
                            option.IsChecked = true;
                    }
                }
            }

        }

        /// <summary>
        /// N/A is found by its display name Text.NA, not by ExecutorResult.NotAvailable.
        /// </summary>
        private void DeleteResult(string testIdentifier)
        {
            // N/A is found by its display name Text.NA, not by ExecutorResult.NotAvailable.
            foreach (var item in Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (var option in item.Options)
                    {
                        if (option.Name == Text.NA)
                            option.IsChecked = true;
                    }
                }
            }

        }

        /////////////////////////////////// Result and Record ///////////////////////////////////
        private void AddToErrorList(string test, InMotionError error)
        {
            // A zero error code means success and adds nothing.
            if (error.errorCode == 0) return;

            ErrorData = new InMotionTestError();
            ErrorData.ItemText1 = test;// title
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText2 = error.errorCode.ToString();
            // Empty message, source or detail strings are stored as "-" so every report column has
            // a value.
            ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
            ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
            ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";
            ErrorList.Add(ErrorData);
        }

        /// <summary>
        /// Builds one record part with the software version row, the results title, the checklist
        /// table and the remarks. When any device errors were collected, it adds an error section
        /// with one row per error. The record is started, filled, finished and then a customer
        /// report entry is created, in that order.
        /// </summary>
        protected override void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);
            var part = new FormattedResult();
            part.AppendTableRow(new TableRow
            {
                Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion }
            });
            part.AppendTitle(new Title
            {
                Key = "Base:Results"
            });


            AppendChecklistTable(part);

            AppendRemarks(part);

            // Rows hold the test title followed by labelled code, message, source and detail
            // values.
            if (ErrorList.Count > 0)
            {
                part.AppendTitle(new Title
                {
                    Key = "InMotion:DeviceErrorStatus"
                });

                try
                {
                    foreach (var error in ErrorList)
                    {
                        part.AppendTableRow(new TableRow
                        {
                            Values = new[]
                            {
                            error.ItemText1,
                            InMotionText.Code + ": " + error.ItemText2,
                            InMotionText.Message + ": " + error.ItemText3,
                            InMotionText.Source + ": " + error.ItemText4,
                            InMotionText.Detail + ": " + error.ItemText5,
                        }
                        });
                    }
                }
                catch (Exception)
                {
                }
            }

            _recordService.AppendPart(part);

            _recordService.FinishRecord();

            CreateCustomerReportEntry();
        }
    }
}
