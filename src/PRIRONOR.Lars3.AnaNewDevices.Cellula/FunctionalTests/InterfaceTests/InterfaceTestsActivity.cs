/*
 * Runs six Cellula interface checks as a checklist activity and records each outcome as the
 * checked option of the matching checklist item. A caller starts a check by index through
 * StartInterfaceTestJob. That marks the item Not available, keeps its text in actTestString and
 * hands the test to the method executor on a worker thread. The outcome arrives later through the
 * executor's PropertyChanged event, which the activity subscribes to on activation and drops on
 * cancel; that handler reads actTestString to find the item to mark Passed or Failed. Each
 * TestIsRunning assignment raises a change so the view model can refresh its commands and
 * instruction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.Executor;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;


namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.FunctionalTests.InterfaceTests
{
    public class InterfaceTestsActivity : ChecklistReportActivity
    {
        /// <summary>
        /// Used only for its connection state, checked before initialization and again on
        /// activation.
        /// </summary>
        private readonly ICore _core;
        /// <summary>
        /// Runs every test job; the result comes back through its state changes, not through the
        /// awaited call.
        /// </summary>
        public IMethodExecutor MethodExecutor;

        /// <summary>
        /// Set per test before the job starts and true for indexes 1, 4 and 5. It raises no change
        /// notification itself, so the view model only sees it through the TestIsRunning
        /// notification that follows.
        /// </summary>
        public bool NeedsDeviceGuiAttention { get; set; } = false;


        #region STATE
        private bool testIsRunning;

        public bool TestIsRunning
        {
            get { return testIsRunning; }
            // Raises the change on every assignment, even when the value is unchanged, so the
            // second assignment in DoCellulaJob notifies again after NeedsDeviceGuiAttention has
            // been set.
            set { testIsRunning = value; RaisePropertyChanged(); }
        }
        #endregion

        #region MODEL


        /// <summary>
        /// Filled by OnReset and returned as is by Checklist.
        /// </summary>
        private ChecklistItem[]? _items;


        public override string Name => CellulaText.InterfaceTestsTitle;

        public override IEnumerable<IChecklistItem> Checklist { get => _items!; }

        /// <summary>
        /// Each read builds a new set of three options, with Not available checked from the start.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();
        /// <summary>
        /// The order matters to GetResult, which returns the first checked option: Pass, then Fail,
        /// then Not available.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new[]
            {
                new ChecklistItemOption()
                {
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult = ExecutorResult.Passed
                } as IChecklistItemOption,
                new ChecklistItemOption()
                {
                    Name = "Balance:ChecklistResultFail",
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption()
                {
                    Name = "Balance:NA",
                    RelatedResult = ExecutorResult.NotAvailable,
                    IsChecked = true
                }
            };
        }

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// The base starts in ChecklistActivityState.Started, which the view model's Instruction
        /// maps to its starting text.
        /// </summary>
        public InterfaceTestsActivity(IRecordService recordService, ICore core, IMethodExecutor methodExecutor) : base(ChecklistActivityState.Started, recordService)
        {
            MethodExecutor = methodExecutor;
            _core = core;
        }

        #endregion

        #region WORKFLOW BASE METHODS

        /// <summary>
        /// Text of the item under test, set by DoCellulaJob before the executor runs; the state
        /// handler and the error path read it to find the item to mark.
        /// </summary>
        private string actTestString = "";

        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Without a connected core, initialization throws ConnectionRequiredException instead
            // of calling the base.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            else
            {
                return base.OnInitializeAsync(cancellationToken);
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Without a connection the activity completes at once and never subscribes to the
            // executor, so no result can be written.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            // Subscribed before the base activation, so state changes from any job started
            // afterwards reach the handler.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;
            await base.OnActivatedAsync(cancellationToken);


            return;
        }
        protected override async Task OnCancelAsync()
        {
            // Unsubscribing on cancel stops later executor state changes from writing into this
            // checklist.
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            foreach (var checklistItem in Checklist)
            {
                // One parameter per item with options, keyed by its identifier and valued with the
                // name key of its first checked option; an untested item reports Not available,
                // which starts checked.
                if (checklistItem.Options.Any())
                {
                    formattedResult.AppendParameter(new TranslatableParameter
                    {
                        Key = checklistItem.Identifier,
                        Value = checklistItem.Options.First(option => option.IsChecked).NameKey
                    });
                }
            }

            // A title with a fixed text key follows the parameters.
            formattedResult.AppendTitle(new Title { Key = "Cellula:EmptyString" });
        }

        protected override void OnReset()
        {
            if (IsPartOfAWorkflow)
            {
                // Inside a workflow items C, D and E are marked mandatory, matching the three
                // checks AreAllMandatoryTestsDone requires.
                _items = new[]
                {
                    new ChecklistItem("A)",
                        CellulaText.UsbCPort,
                        "Cellula:Optional",
                        CreateOptions(),
                        true),
                    new ChecklistItem("B)",
                        CellulaText.WifiModule,
                        "Cellula:Optional",
                        CreateOptions(),
                        true),
                    new ChecklistItem("C)",
                        CellulaText.RfidReadWrite,
                        "Cellula:Mandatory",
                        CreateOptions(),
                        true),
                    new ChecklistItem("D)",
                        CellulaText.AdapterDetection,
                        "Cellula:Mandatory",
                        CreateOptions(),
                        true),
                    new ChecklistItem("E)",
                        CellulaText.SampleCarrierDetection,
                        "Cellula:Mandatory",
                        CreateOptions(),
                        true),
                    new ChecklistItem("F)",
                        CellulaText.MicroscopeSensorCleanliness,
                        "Cellula:Optional",
                        CreateOptions(),
                        true)
                };
            }
            else
            {
                // Standalone, all six items are optional. Each item still gets its own option
                // array from CreateOptions, so checking one item's option never touches another's.
                _items = new[]
                {
                    new ChecklistItem("A)",
                        CellulaText.UsbCPort,
                        "Cellula:Optional",
                        CreateOptions(),
                        true),
                    new ChecklistItem("B)",
                        CellulaText.WifiModule,
                        "Cellula:Optional",
                        CreateOptions(),
                        true),
                    new ChecklistItem("C)",
                        CellulaText.RfidReadWrite,
                        "Cellula:Optional",
                        CreateOptions(),
                        true),
                    new ChecklistItem("D)",
                        CellulaText.AdapterDetection,
                        "Cellula:Optional",
                        CreateOptions(),
                        true),
                    new ChecklistItem("E)",
                        CellulaText.SampleCarrierDetection,
                        "Cellula:Optional",
                        CreateOptions(),
                        true),
                    new ChecklistItem("F)",
                        CellulaText.MicroscopeSensorCleanliness,
                        "Cellula:Optional",
                        CreateOptions(),
                        true)
                };
            }
            base.OnReset();
        }
        #endregion

        #region METHODS

        private void MethodExecutorOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only executor state changes are handled; other property notifications are ignored.
            if (e.PropertyName == nameof(IMethodExecutor.MethodExecutorState))
            {
                // A cancelled run writes no result, so the item keeps the Not available option
                // that DoCellulaJob checked.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }
                if ((MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState) ||
                         (MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState))
                {
                    // Both a finished run and an error state go through the executor's Result:
                    // only Passed checks Pass, and anything else checks Fail. For example, an
                    // error state with Result Failed marks the current item Failed.
                    if (MethodExecutor.Result == ExecutorResult.Passed)
                    {
                        SetResult(ExecutorResult.Passed, actTestString);
                    }
                    else
                    {
                        SetResult(ExecutorResult.Failed, actTestString);
                    }

                    TestIsRunning = false;
                }
            }
        }

        /// <summary>
        /// Index 1 to 6 maps to a test and its item text in the order of checklist items A to F; an
        /// index outside that range matches no case and starts no job.
        /// </summary>
        public async Task StartInterfaceTestJob(int index)
        {
            try
            {
                TestIsRunning = true;
                switch (index)
                {
                    case 1:
                        // Indexes 1, 4 and 5 need the user to act at the device, which switches
                        // the view model's running instruction.
                        NeedsDeviceGuiAttention = true;
                        await DoCellulaJob(CellulaTest.UsbCPortCheck, CellulaText.UsbCPort);
                        break;
                    case 2:
                        NeedsDeviceGuiAttention = false;
                        await DoCellulaJob(CellulaTest.WiFiModuleCheck, CellulaText.WifiModule);
                        break;
                    case 3:
                        NeedsDeviceGuiAttention = false;
                        await DoCellulaJob(CellulaTest.RfidReaderCheck, CellulaText.RfidReadWrite);
                        break;
                    case 4:
                        NeedsDeviceGuiAttention = true;
                        await DoCellulaJob(CellulaTest.AdapterDetectionCheck,
                             CellulaText.AdapterDetection);
                        break;
                    case 5:
                        NeedsDeviceGuiAttention = true;
                        await DoCellulaJob(CellulaTest.SampleCarrierDetection,
                             CellulaText.SampleCarrierDetection);
                        break;
                    case 6:
                        NeedsDeviceGuiAttention = false;
                        await DoCellulaJob(CellulaTest.MicroscopeSensorCleanlinessCheck,
                             CellulaText.MicroscopeSensorCleanliness);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from the job are written to the console, the item fails and the
                // test is no longer running.
                System.Console.WriteLine(ex);
                SetResult(ExecutorResult.Failed, actTestString);
                TestIsRunning = false;
            }
        }
        /// <summary>
        /// On each item whose identifier matches, this checks the option whose RelatedResult equals
        /// result and leaves the other options as they are.
        /// </summary>
        private void SetResult(ExecutorResult result, string testIdentifier)
        {
            foreach (var checklistItem in Checklist)
            {
                if (checklistItem.Identifier == testIdentifier)
                {
                    foreach (var checklistItemOption in checklistItem.Options)
                    {
                        if (checklistItemOption.RelatedResult == result)
                        {
                            checklistItemOption.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outside a workflow this moves the state to ReadyToFinish as a side effect, so that Finish
        /// finishes; CanProceed calls it each time the proceed button is re-evaluated.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            if (IsPartOfAWorkflow)
            {
                // Each of the three must have a checked option other than Not available first in
                // option order, for example Pass or Fail after a run.
                return GetResult(CellulaText.RfidReadWrite) != ExecutorResult.NotAvailable &&
                       GetResult(CellulaText.AdapterDetection) != ExecutorResult.NotAvailable &&
                       GetResult(CellulaText.SampleCarrierDetection) != ExecutorResult.NotAvailable;
            }

            State = ChecklistActivityState.ReadyToFinish;
            return true;
        }

        /// <summary>
        /// Returns the result of the matching item's first checked option, in option order. With no
        /// matching item, or no option checked, it returns NotAvailable.
        /// </summary>
        private ExecutorResult GetResult(string testIdentifier)
        {
            foreach (var checklistItem in Checklist)
            {
                if (checklistItem.Identifier == testIdentifier)
                {
                    foreach (var checklistItemOption in checklistItem.Options)
                    {
                        if (checklistItemOption.IsChecked)
                        {
                            return checklistItemOption.RelatedResult;
                        }
                    }
                }
            }
            return ExecutorResult.NotAvailable;
        }

        #endregion

        #region JOB EXECUTION

        private async Task DoCellulaJob(CellulaTest actJob, string textIdentifier)
        {
            // Assigned again here so that a second change notification follows the
            // NeedsDeviceGuiAttention update.
            TestIsRunning = true;
            actTestString = textIdentifier;
            // Marks the item Not available before the run starts.
            SetResult(ExecutorResult.NotAvailable, textIdentifier);
            // The executor is awaited on a worker thread. The result is written by
            // MethodExecutorOnPropertyChanged, not when this call returns.
            await Task.Run(async () =>
            {
                // Passes the token of the activity's CancellationTokenSource and null as the
                // second argument.
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token);
            });
        }
        #endregion
    }
}
