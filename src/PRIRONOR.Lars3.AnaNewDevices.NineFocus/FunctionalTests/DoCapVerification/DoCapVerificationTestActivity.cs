/*
 * Runs one DoCap verification against the connected DoSensorDes modules through the method
 * executor and keeps the outcome in a one-item checklist. Activation checks the core connection
 * and subscribes to executor state changes. StartFunctionTestJob marks the test as running, resets
 * the item to NotAvailable and starts the executor on a thread-pool task. The PropertyChanged
 * handler writes the final pass or fail to the item, keeps the result XML and clears
 * TestIsRunning. actTestString carries the item text from the start of a run to the handler. The
 * record and the bin entry are built from the checklist, the selected module's serial number and
 * channel, and the collected XML and tool data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.DoCapVerification
{
    #region Using Directives

    #endregion

    public class DoCapVerificationTestActivity : ChecklistReportActivity
    {
        #region Fields
        /// <summary>
        /// May be null. OnInitializeAsync reads it with a null-conditional call, so a null manager
        /// leaves the module lists empty.
        /// </summary>
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        /// <summary>
        /// Index into both _serialNumbers and _channels. OnInitializeAsync sets it to 0, so the
        /// first connected module is always the one reported.
        /// </summary>
        private int _selectedModuleIndex;

        /// <summary>
        /// Rebuilt by OnReset, so a reset replaces any checked options with fresh ones.
        /// </summary>
        private ChecklistItem[] _items;
        private readonly ICore _core;
        private INineFocusActivityHelper _nineFocusActivityHelper;
        private IRecordService _recordService;
        /// <summary>
        /// Holds the result XML per test type. The executor handler fills it and
        /// AddMoreActivityResultData reads it. A later run of the same test overwrites the earlier
        /// entry.
        /// </summary>
        private Dictionary<NineFocusTest, XDocument> _methodResultDictionary;
        /// <summary>
        /// OnActivatedAsync subscribes to its PropertyChanged and OnCancelAsync unsubscribes.
        /// OnDeactivate cancels any running method.
        /// </summary>
        public IMethodExecutor MethodExecutor;

        #endregion

        #region Properties

        public override string Name => NineFocusText.DoCapVerificationTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Builds a new array of new option objects on every read, so changing the returned options
        /// never touches the checklist items.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();
        private bool testIsRunning;
        #endregion

        #region Functions

        public bool NeedsDeviceGuiAttention { get; set; }


        /// <summary>
        /// Maps the three option names to ExecutorResult values. N/A starts checked, which matches
        /// the NotAvailable state that AreAllMandatoryTestsDone counts as not done.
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
        /// This list and _channels are filled together in OnInitializeAsync, so the same index
        /// gives one module's serial number and channel.
        /// </summary>
        private List<string> _serialNumbers = new List<string>();
        private List<int> _channels = new List<int>();
        /// <summary>
        /// Asks the executor to cancel any running method before the base deactivation runs.
        /// </summary>
        protected override void OnDeactivate()
        {
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }
        /// <summary>
        /// Text of the checklist item under test. DoNineFocusJob sets it, and the executor handler
        /// and the catch block in StartFunctionTestJob use it to write the result to that item. It
        /// is empty before the first run.
        /// </summary>
        private string actTestString = "";

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged. The view model
        /// relies on this event to refresh its commands and the instruction.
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
        /// <summary>
        /// Tool data per test type for the bin entry. StartFunctionTestJob stores null for the
        /// DoCap key before each run, so the key always exists once a run has started.
        /// </summary>
        private Dictionary<NineFocusTest, XDocument> _usedCertificationToolData = new Dictionary<NineFocusTest, XDocument>();
        
        public DoCapVerificationTestActivity(IRecordService recordService, IMethodExecutor methodExecutor, ICore core, INineFocusActivityHelper nineFokusActivityHelper, INineFocusBaseModuleManager nineFocusBaseModuleManager)
            : base(ChecklistActivityState.AwaitingStart, recordService)
        {
            _nineFocusActivityHelper = nineFokusActivityHelper;
            MethodExecutor = methodExecutor;
            _nineFocusBaseModuleManager = nineFocusBaseModuleManager;
            _core = core;
            _recordService = recordService;
            _methodResultDictionary = new Dictionary<NineFocusTest, XDocument>();
        }

        #endregion

        #region protected methods

        /// <summary>
        /// If the core is not connected, the activity completes at once and never subscribes to the
        /// executor. Outside a workflow it goes straight to Started. The handler is attached before
        /// the base activation runs.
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

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Collects only modules of type DoSensorDes. Each module adds one entry to both lists,
            // so the lists stay the same length.
            var modules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.DoSensorDes);

            if (modules != null)
            {
                foreach (var nineFocusModuleXml in modules)
                {
                    _serialNumbers.Add(nineFocusModuleXml.ModuleSerialNumber);
                    _channels.Add(nineFocusModuleXml.ModuleChannel);
                }
               _selectedModuleIndex = 0;

            }
            await base.OnInitializeAsync(cancellationToken);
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
        /// A cancelled state only clears TestIsRunning, so the item keeps the NotAvailable set at
        /// the start of the run. A finished or error state writes Passed only when the executor
        /// result is Passed. Any other result, including an error, becomes Failed.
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
                    _nineFocusActivityHelper.SetResult(MethodExecutor.Result == ExecutorResult.Passed ?ExecutorResult.Passed : ExecutorResult.Failed, actTestString, this.Checklist);
                    if(MethodExecutor.ResultXml!=null)
                    {
              
                        // Stored under the executor's own TestType, not under the test that was
                        // started, and only when XML is present.
                        _methodResultDictionary[MethodExecutor.TestType] = MethodExecutor.ResultXml;
                    }
                    TestIsRunning = false;
                }
             }
        }

        /// <summary>
        /// Rebuilds the single item. The remark key marks it as mandatory inside a workflow and as
        /// optional outside one.
        /// </summary>
        protected override void OnReset()
        {
            var remarks = IsPartOfAWorkflow ? "NineFocus:Mandatory" : "NineFocus:Optional";
            _items = new[]
            {
               new ChecklistItem("A)", NineFocusText.DoCapVerificationTitle, remarks, CreateOptions(),false)
            };

            base.OnReset();
        }

        /// <summary>
        /// In the Started state, data counts as unsaved when there is a remark or any option is
        /// checked. In any other state, only ReadyToFinish counts as unsaved.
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
        /// Builds the record in order: start, results title, checklist table from the helper,
        /// remarks, append, then finish under Name.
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
        /// Only DoCapVerificationTest starts a run. An exception is written to the console, the
        /// current item is set to Failed and TestIsRunning is cleared. The exception is not
        /// rethrown, so callers see a completed task.
        /// </summary>
        public async Task StartFunctionTestJob(NineFocusTest index)
        {
            try
            {
                TestIsRunning = true;
                
                if (index == NineFocusTest.DoCapVerificationTest)
                {
                    NeedsDeviceGuiAttention = true;
                    // Clears any tool data from an earlier run before the new one starts.
                    _usedCertificationToolData[NineFocusTest.DoCapVerificationTest] = null;
                        await DoNineFocusJob(NineFocusTest.DoCapVerificationTest, NineFocusText.DoCapVerificationTitle);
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
        /// Outside a workflow the test is never mandatory, so this always returns true. Inside one,
        /// the DoCap item must hold a result other than NotAvailable, either Passed or Failed.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            if (!IsPartOfAWorkflow)
            {
                return true;
            }
            return _nineFocusActivityHelper.GetResult(NineFocusText.DoCapVerificationTitle, Checklist) != ExecutorResult.NotAvailable;
        }

        /// <summary>
        /// The awaited task ends when ExecuteMethod returns. The checklist result itself is written
        /// by MethodExecutorOnPropertyChanged, not here. Resetting the item to NotAvailable first
        /// means a cancelled run leaves no pass or fail behind.
        /// </summary>
        private async Task DoNineFocusJob(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            await Task.Run(async () =>
            {
                // Uses the activity's CancellationTokenSource token, so cancelling the activity
                // reaches the running method.
                await MethodExecutor.ExecuteMethod(actJob, null, this.CancellationTokenSource.Token, true);
            });
        }

        /// <summary>
        /// Adds the module type, the selected module's serial number and channel, the method result
        /// XML and the tool data. It reads the lists at _selectedModuleIndex, so it relies on
        /// OnInitializeAsync having recorded at least one module.
        /// </summary>
        protected override void AddMoreActivityResultData(ref BinSection BinEntry)
        {
            NineFocusActivityReportHelper.AddModulTypeToBinEntry(ModuleType.DoSensorDes,ref BinEntry);
            NineFocusActivityReportHelper.AddSerialNoToBinEntry(_serialNumbers[_selectedModuleIndex],ref BinEntry);
            NineFocusActivityReportHelper.AddChannelToBinEntry(_channels[_selectedModuleIndex].ToString(),ref BinEntry);
            NineFocusActivityReportHelper.AddMethodResultsToBinEntry(this, ref BinEntry,_methodResultDictionary);
            NineFocusActivityReportHelper.AddMethodResultToolDataToBinEntry(this, ref BinEntry,_usedCertificationToolData);
            
        }
        #endregion
    }
}
