/*
 * Runs a checklist of device diagnostic tests and records each outcome by ticking a Pass, Fail or
 * NA option on the matching item. StartDiagnosticsJob maps a button index to a test, and
 * DoCellulaJob stores that test's text in actTestString, resets its item to NA and starts the test
 * on the method executor. The outcome arrives later through the executor's PropertyChanged event.
 * Its handler ticks the result for whatever actTestString holds at that moment and clears
 * TestIsRunning. The handler is attached in OnActivatedAsync and detached in OnCancelAsync, and
 * OnReset rebuilds the items, marking tests mandatory only inside a workflow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;


namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.FunctionalTests.DiagnosticsTests
{
    public class DiagnosticsActivity : ChecklistReportActivity
    {
        /// <summary>
        /// Replaced wholesale on each reset and null until OnReset first runs.
        /// </summary>
        private ChecklistItem[] _items;

        private readonly ICore _core;

        public IMethodExecutor MethodExecutor;

        /// <summary>
        /// Raised through TestIsRunning on every assignment, even an unchanged one, so the view
        /// model re-evaluates its commands each time.
        /// </summary>
        private bool testIsRunning;

        public override string Name
        {
            get { return CellulaText.DiagnosticsTestsTitle; }
        }
        public override IEnumerable<IChecklistItem> Checklist
        {
            get
            {
                return _items;
            }
        }

        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get
            {
                return CreateOptions();
            }
        }

        /// <summary>
        /// Set true only for the status light test, just before it runs; the view model reads it to
        /// choose the instruction shown while that test is running.
        /// </summary>
        public bool NeedsDeviceGuiAttention { get; set; }

        public bool TestIsRunning
        {
            get { return testIsRunning; }
            set
            {
                testIsRunning = value;
                RaisePropertyChanged(() => TestIsRunning);
            }
        }

        /// <summary>
        /// Builds new option objects on every call, so each item and each ChecklistOptions read
        /// gets its own set; NA starts checked, so every fresh item reads as NotAvailable.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult = ExecutorResult.Passed
                }
                ,
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultFail",
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption
                {
                    Name = "Balance:NA",
                    RelatedResult = ExecutorResult.NotAvailable,
                    IsChecked = true
                }
            };
        }

        /// <summary>
        /// Text of the test most recently started; both the executor event handler and the failure
        /// path file results under whatever this holds at that moment.
        /// </summary>
        private string actTestString = "";
		
        public DiagnosticsActivity(IRecordService recordService, IMethodExecutor methodExecutor,ICore core) : base(ChecklistActivityState.Started, recordService)
        {
            MethodExecutor = methodExecutor;
            _core = core;
        }

        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // A disconnected core aborts initialization with an exception, unlike activation
            // below, which just completes.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            return base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // If the connection dropped between initialization and activation, the activity
            // completes at once without subscribing to the executor.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;

            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnCancelAsync()
        {
            // Detached here so a cancelled activity no longer ticks results.
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        protected override void OnReset()
        {
            // Inside a workflow every item but the fan check is mandatory, matching the four tests
            // AreAllMandatoryTestsDone demands; outside a workflow all five are optional.
            if (IsPartOfAWorkflow)
            {
                _items = new[]
                {
                    new ChecklistItem("A)", CellulaText.BatteryStateReadout,
                        "Cellula:Mandatory",
                        CreateOptions(), true, null),
                    new ChecklistItem("B)", CellulaText.FanCheck,
                        "Cellula:Optional",
                        CreateOptions(), true, null),
                    new ChecklistItem("D)", CellulaText.MicroscopeSensorCheck,
                        "Cellula:Mandatory",
                        CreateOptions(), true, null),
                    new ChecklistItem("C)", CellulaText.LightSourceCheck,
                        "Cellula:Mandatory",
                        CreateOptions(), true, null),
                    new ChecklistItem("E)", CellulaText.StatusLightTest,
                        "Cellula:Mandatory",
                        CreateOptions(), true, null)
                };
            }
            else
            {
                _items = new[]
                {
                    new ChecklistItem("A)", CellulaText.BatteryStateReadout,
                        "Cellula:Optional",
                        CreateOptions(), true, null),
                    new ChecklistItem("B)", CellulaText.FanCheck,
                        "Cellula:Optional",
                        CreateOptions(), true, null),
                      new ChecklistItem("D)", CellulaText.MicroscopeSensorCheck,
                        "Cellula:Optional",
                        CreateOptions(), true, null),
                        new ChecklistItem("C)", CellulaText.LightSourceCheck,
                        "Cellula:Optional",
                        CreateOptions(), true, null),
                     new ChecklistItem("E)", CellulaText.StatusLightTest,
                        "Cellula:Optional",
                        CreateOptions(), true, null)
                };
            }
            // The new items replace any earlier ticks before the base reset runs.
            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            // Items with no options are skipped; for the rest, First throws
            // InvalidOperationException if no option is checked, which the default NA tick
            // prevents on fresh items.
            foreach (var item in Checklist)
            {
                if (item.Options.Any())
                {
                    formattedResult.AppendParameter(new TranslatableParameter
                    {
                        Key = item.Identifier,
                        Value =
                            item.Options.First(option => option.IsChecked)
                                .NameKey
                    });
                }
            }
            //Used to create a space after the table!(without adding anything)
            formattedResult.AppendTitle(new Title
            {
                Key = "Cellula:EmptyString"
            });
        }



        private void MethodExecutorOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MethodExecutor.MethodExecutorState))
            {
                // A cancellation only clears the running flag, and the item keeps the NA tick set
                // when the test started.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }
                // Finished and error states both file a result: Passed only if the executor's
                // Result is Passed, while any other result, including NotAvailable, becomes
                // Failed.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState ||
                    MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, actTestString);
                    TestIsRunning = false;
                }
            }
        }

        public async Task StartDiagnosticsJob(int index)
        {
            try {
                // Set before the switch so the command buttons disable before the executor is
                // called.
                TestIsRunning = true;
                // Indexes 1 to 6 match the view model's commands; any other index starts no test.
                switch (index)
                {
                    case 1:
                        NeedsDeviceGuiAttention = false;
                        await DoCellulaJob(CellulaTest.BatteryStateReadout, CellulaText.BatteryStateReadout);
                        break;
                    case 2:
                        NeedsDeviceGuiAttention = false;
                        await DoCellulaJob(CellulaTest.FanCheck, CellulaText.FanCheck);
                        break;
                    case 3:
                        NeedsDeviceGuiAttention = false;
                        await DoCellulaJob(CellulaTest.MemoryAvailabilityCheck, CellulaText.MemoryAvailability);
                        break;
                    case 4:
                        NeedsDeviceGuiAttention = false;
                        await DoCellulaJob(CellulaTest.MicroscopeSensorCheck, CellulaText.MicroscopeSensorCheck);
                        break;
                    case 5:
                        NeedsDeviceGuiAttention = false;
                        await DoCellulaJob(CellulaTest.LightSourceCheck, CellulaText.LightSourceCheck);
                        break;
                    case 6:
                        // Only the status light test sets this flag, which the view model uses to
                        // ask the operator to watch the device.
                        NeedsDeviceGuiAttention = true;
                        await DoCellulaJob(CellulaTest.StatusLightTest, CellulaText.StatusLightTest);
                        break;
                }
            }
            catch(Exception e)
            {
                // An exception from the executor call is written to the console and the item named
                // by actTestString is marked Failed, so a thrown error is recorded rather than
                // left at NA.
                System.Console.WriteLine(e);
                SetResult(ExecutorResult.Failed, actTestString);
                TestIsRunning = false;
            }
        }

        /// <summary>
        /// Ticks each option whose RelatedResult equals the result on every item whose Identifier
        /// equals the string; it unticks nothing itself, and an unknown identifier changes nothing.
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
        public Boolean AreAllMandatoryTestsDone()
        {
            // The fan check is left out, so it may stay at NA inside a workflow, but any of the
            // other four still at NA blocks proceeding. Example: battery Passed, microscope
            // Failed, light Passed and status NA gives false.
            if(IsPartOfAWorkflow)
            {
                return GetResult(CellulaText.BatteryStateReadout) != ExecutorResult.NotAvailable &&
                    GetResult(CellulaText.MicroscopeSensorCheck) != ExecutorResult.NotAvailable &&
                    GetResult(CellulaText.LightSourceCheck) != ExecutorResult.NotAvailable &&
                    GetResult(CellulaText.StatusLightTest) != ExecutorResult.NotAvailable;
            }
            else
            {
                // Outside a workflow every test is optional, so proceeding is always allowed and
                // the state is set to ReadyToFinish, from which Finish finishes, as a side effect
                // of this query.
                State = ChecklistActivityState.ReadyToFinish;
                return true;
            }

        }
        /// <summary>
        /// Returns the first checked option in the order Pass, Fail, NA, or NotAvailable when no
        /// item matches or none of its options is checked.
        /// </summary>
        private ExecutorResult GetResult(string testIdentifier)
        {
            foreach (var item in Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (var option in item.Options)
                    {
                        if (option.IsChecked)
                        {
                            return option.RelatedResult;
                        }
                    }
                }
            }
            return ExecutorResult.NotAvailable;
        }

        private async Task DoCellulaJob(CellulaTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            // Ticks NA first so the item shows no stale result while the test runs.
            SetResult(ExecutorResult.NotAvailable, textIdentifier);
            // Awaiting this covers only the executor call; the result is filed later by the
            // PropertyChanged handler, which is why actTestString is set before the call.
            await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token);
        }
    }
}
