/*
 * Runs the pressure sensor test through the method executor and keeps its pass or fail in a
 * one-item checklist. Activation checks the core connection and subscribes to executor state
 * changes. StartFunctionTestJob marks the test as running, resets the item to NotAvailable and
 * runs the executor on a thread-pool task. The PropertyChanged handler writes the outcome to the
 * item named by actTestString and clears TestIsRunning. The record holds a results title, the
 * checklist table and the remarks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.PressureSensorTest
{
    #region Using Directives

    #endregion

    public class PressureSensorTestActivity : ChecklistActivity
    {
        #region Fields
        /// <summary>
        /// Rebuilt by OnReset with a single item.
        /// </summary>
        private ChecklistItem[] _items;
        private readonly ICore _core;
        private INineFocusActivityHelper _nineFocusActivityHelper;
        private IRecordService _recordService;
        /// <summary>
        /// OnActivatedAsync subscribes to its PropertyChanged and OnCancelAsync unsubscribes.
        /// OnDeactivate cancels any running method.
        /// </summary>
        public IMethodExecutor MethodExecutor;

        #endregion

        #region Properties

        public override string Name => NineFocusText.BaseUnitTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Builds new option objects on every read, so they are never shared with the checklist
        /// items.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();
        private bool testIsRunning;
        #endregion

        #region Functions

        public bool NeedsDeviceGuiAttention { get; set; }


        /// <summary>
        /// N/A starts checked, which matches the NotAvailable state that AreAllMandatoryTestsDone
        /// counts as not done.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
                {
                    new ChecklistItemOption
                    {
                        Name = "Balance:ChecklistResultPass",
                        RelatedResult = ExecutorResult.Passed,
                    },
                    new ChecklistItemOption
                    {
                        Name = "Balance:ChecklistResultFail",
                        RelatedResult = ExecutorResult.Failed,
                    },
                    new ChecklistItemOption
                    {
                        Name = "Balance:NA",
                        RelatedResult = ExecutorResult.NotAvailable,
                        IsChecked = true
                    }
                };
        }
        #endregion
        /// <summary>
        /// Asks the executor to cancel any running method before the base deactivation runs.
        /// </summary>
        protected override void OnDeactivate()
        {
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }
        /// <summary>
        /// Text of the item under test. DoNineFocusJob sets it, and the handler and the catch block
        /// use it to write the result to that item.
        /// </summary>
        private string actTestString = "";

        /// <summary>
        /// Raises PropertyChanged on every set. The view model uses the event to refresh its
        /// commands and the instruction.
        /// </summary>
        public bool TestIsRunning
        {
            get { return testIsRunning; }
            set
            {
                testIsRunning = value;
                RaisePropertyChanged(nameof(TestIsRunning));
            }
        }

        #region Constructors and Destructors

        public PressureSensorTestActivity(IRecordService recordService, IMethodExecutor methodExecutor, ICore core, INineFocusActivityHelper nineFokusActivityHelper)
            : base(ChecklistActivityState.AwaitingStart, recordService)
        {
            _nineFocusActivityHelper = nineFokusActivityHelper;
            MethodExecutor = methodExecutor;
            _core = core;
            _recordService = recordService;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// If the core is not connected, the activity completes at once without subscribing.
        /// Outside a workflow it goes straight to Started.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            if (!IsPartOfAWorkflow)
            {
                State = ChecklistActivityState.Started;
            }

            MethodExecutor.PropertyChanged += this.MethodExecutorOnPropertyChanged;
            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// Builds the record in order: start, title, checklist table, remarks, append, then finish
        /// under Name.
        /// </summary>
        protected override void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);

            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new Title { Key = "Base:Results" });
            AppendChecklistTable(formattedResult);

            AppendRemarks(formattedResult);

            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord(Name);
        }

        /// <summary>
        /// Detaches the handler so that executor state changes after a cancel no longer write
        /// results.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            MethodExecutor.PropertyChanged -= this.MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();

        }

        /// <summary>
        /// A cancelled state only clears TestIsRunning, so the item keeps NotAvailable. A finished
        /// or error state writes Passed only for a Passed executor result, otherwise Failed.
        /// </summary>
        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MethodExecutor.MethodExecutorState))
            {
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }

                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState || MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    _nineFocusActivityHelper.SetResult(MethodExecutor.Result==ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, actTestString, this.Checklist);
                    TestIsRunning = false;
                }
             }
        }

        /// <summary>
        /// The remark key marks the item as mandatory inside a workflow and as optional outside
        /// one.
        /// </summary>
        protected override void OnReset()
        {
            var remarks = IsPartOfAWorkflow ? "NineFocus:Mandatory" : "NineFocus:Optional";
            _items = new[]
            {
               new ChecklistItem("A)", NineFocusText.PressureSensorTest, remarks, CreateOptions(),false)
            };

            base.OnReset();
        }

        /// <summary>
        /// In the Started state, data counts as unsaved when there is a remark or any checked
        /// option. Otherwise only ReadyToFinish counts as unsaved.
        /// </summary>
        public override bool HasUnsavedData
        {
            get
            {
                if (!(State == ChecklistActivityState.Started
                    && (Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked)))))
                {
                    return State == ChecklistActivityState.ReadyToFinish;
                }
                return true;
            }
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        /// <summary>
        /// Only PressureSensorTest starts a run. An exception is written to the console, the item
        /// is set to Failed and TestIsRunning is cleared, without rethrowing.
        /// </summary>
        public async Task StartFunctionTestJob(NineFocusTest index)
        {
            try
            {
                TestIsRunning = true;

                if (index == NineFocusTest.PressureSensorTest)
                {
                    NeedsDeviceGuiAttention = true;
                    await DoNineFocusJob(NineFocusTest.PressureSensorTest, NineFocusText.PressureSensorTest);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed, actTestString, Checklist);
                TestIsRunning = false;
            }
        }

        /// <summary>
        /// Always true outside a workflow. Inside one, the pressure sensor item must hold a result
        /// other than NotAvailable.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            if (!IsPartOfAWorkflow)
            {
                return true;
            }
            return _nineFocusActivityHelper.GetResult(NineFocusText.PressureSensorTest, Checklist) != ExecutorResult.NotAvailable;
        }

        /// <summary>
        /// The checklist result is written by MethodExecutorOnPropertyChanged, not here. The
        /// awaited task only covers the ExecuteMethod call.
        /// </summary>
        private async Task DoNineFocusJob(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            await Task.Run(async () =>
            {
                // Uses the activity's cancellation token, so cancelling the activity reaches the
                // method. The last argument is false here, whereas the DoCap activity passes true.
                await MethodExecutor.ExecuteMethod(actJob, null, this.CancellationTokenSource.Token, false);
            });
        }
        #endregion
    }
}
