/*
 * Runs the two built-in DMM function tests (digital input and stirrer) as a checklist step and
 * records a pass, fail or not-available result for each. StartFunctionTestJob hands a test to the
 * method executor through DoNineFocusJob. Results come back through
 * MethodExecutorOnPropertyChanged, which is only subscribed once OnActivatedAsync finds the
 * platform connected. actTestString is shared state: DoNineFocusJob sets it, and the state handler
 * and the start method's error path read it to know which checklist item to update. OnReset
 * rebuilds the items, so Checklist is empty until the first reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.BuiltInDmm
{
    public class BuiltInDmmTestsActivity : ChecklistActivity
    {
        private readonly INineFocusActivityHelper _nineFocusActivityHelper;

        /// <summary>
        /// Stays null until OnReset runs, and Checklist returns this array directly.
        /// </summary>
        private ChecklistItem[] _items;

        public override String Name => NineFocusText.BuiltInDmmTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Each read builds a new option array, so callers never share option instances with the
        /// checklist items.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        [PublicAPI]
        public bool NeedsDeviceGuiAttention { get; set; }

        /// <summary>
        /// Backing field; its setter raises a change notification on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        private Boolean testIsRunning;

        public Boolean TestIsRunning
        {
            get { return testIsRunning; }
            set
            {
                testIsRunning = value;
                RaisePropertyChanged(nameof(TestIsRunning));
            }
        }

        /// <summary>
        /// The third option is preselected, so a fresh item resolves to NotAvailable in GetResult
        /// until a pass or fail option is checked.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult = ExecutorResult.Passed
                },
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

        protected override void OnDeactivate()
        {
            // Cancelling first stops a running test before the base deactivation logic runs.
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }

        public BuiltInDmmTestsActivity(IRecordService recordService, IMethodExecutor methodExecutor, ICore core, INineFocusActivityHelper nineFocusActivityHelper)
            : base(ChecklistActivityState.AwaitingStart, recordService)
        {
            _nineFocusActivityHelper = nineFocusActivityHelper;
            MethodExecutor = methodExecutor;
            _core = core;
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Without a ready platform the step completes at once and never subscribes to executor
            // state changes; a test started afterwards cannot start and is recorded Failed.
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
            // Detaches the handler so a cancelled step no longer writes executor results into its
            // checklist.
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        private void MethodExecutorOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every other property change from the executor is ignored.
            if (e.PropertyName == nameof(MethodExecutor.MethodExecutorState))
            {
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }
                // Both finished and error states end a run, and any result other than Passed is
                // recorded as Failed. For example, an executor result of NotAvailable at the
                // finished state still marks the current item Failed.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState || MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    _nineFocusActivityHelper.SetResult((MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed), actTestString, Checklist);
                    TestIsRunning = false;
                }
            }
        }

        protected override void OnReset()
        {
            // The same requirement label is applied to both items, depending on whether the step
            // belongs to a workflow.
            string test = IsPartOfAWorkflow ? "NineFocus:Mandatory" : "NineFocus:Optional";
            // Each item gets its own option array from CreateOptions, so checking an option on one
            // item does not affect the other.
            _items = new[]
            {
                new ChecklistItem("A)", NineFocusText.DigitalInputTest, test,
                    CreateOptions()),
                new ChecklistItem("B)", NineFocusText.StirrerTest, test,
                    CreateOptions()),
            };
            base.OnReset();
        }

        [PublicAPI]
        public override bool HasUnsavedData =>
            State == ChecklistActivityState.Started
            && !(Remark.Length <= 0
                    && !Checklist.Any(item => item.Options.Any(option => option.IsChecked)))
        || State == ChecklistActivityState.ReadyToFinish;

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        private readonly ICore _core;

        [UsedImplicitly]
        public IMethodExecutor MethodExecutor;

        private string actTestString = "";

        [PublicAPI]
        public async Task StartFunctionTestJob(NineFocusTest index)
        {
            try
            {
                TestIsRunning = true;
                switch (index)
                {
                    case NineFocusTest.StirrerTest:
                        NeedsDeviceGuiAttention = true;
                        await DoNineFocusJob(NineFocusTest.StirrerTest, NineFocusText.StirrerTest);
                        break;
                    case NineFocusTest.DigitalInputTest:
                        NeedsDeviceGuiAttention = true;
                        await DoNineFocusJob(NineFocusTest.DigitalInputTest, NineFocusText.DigitalInputTest);
                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception from starting or running the job marks the test named in
                // actTestString as Failed and clears the running flag.
                Console.WriteLine(e);
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed, actTestString, Checklist);
                TestIsRunning = false;
            }
        }

        public bool AreAllMandatoryTestsDone()
        {
            // Outside a workflow both tests are optional, so nothing blocks completion.
            if (!IsPartOfAWorkflow)
            {
                return true;
            }

            // Looks items up by identifier, the texts the items are created with.
            return GetResult(NineFocusText.DigitalInputTest) != ExecutorResult.NotAvailable && //ALL TESTS
                   GetResult(NineFocusText.StirrerTest) != ExecutorResult.NotAvailable;
        }

        /// <summary>
        /// Returns the related result of the first checked option on the first item with this
        /// identifier. With no such item or no checked option, the result is NotAvailable.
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

        private async Task DoNineFocusJob(NineFocusTest actJob, String textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            // Clears the item to NotAvailable first, so a pass or fail shown afterwards comes from
            // this run and not an earlier one.
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            // The executor call runs on a thread-pool thread, and the outer await waits for it to
            // complete. It is given the activity's cancellation token.
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token);
            });
        }

    }
}
