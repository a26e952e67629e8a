/*
 * Runs a checklist adjustment for one connected SbDesCond module. Initialization collects the
 * connected modules into a display list and a parallel serial-number list, and SelectedModuleIndex
 * indexes both. Starting the job writes the selected serial into an adjustment XML, pushes it to
 * the device and runs the method executor in the background. Executor state changes arrive through
 * a PropertyChanged handler attached on activation, which writes the checklist result and clears
 * TestIsRunning. Deactivation cancels the executor, and cancellation detaches the handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Record;
using ServiceInterface;



namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments.SbDesCond
{
   public class SbDesCondAdjustmentActivity : ChecklistActivity
   {
        private  INineFocusActivityHelper _nineFocusActivityHelper;
        /// <summary>
        /// Rebuilt in OnReset, and Checklist returns this array directly.
        /// </summary>
        private  ChecklistItem[] _items;
        private readonly ICore _core;
        public IMethodExecutor MethodExecutor;
        private  AdjustmentXmlHelper _adjustmentXmlHelper;
        private bool testIsRunning;
        private readonly IDeviceCommunication _deviceCommunication;
        private XmlHelper _xmlHelper;
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        private List<INineFocusModuleDefinition> _foundModules;
        /// <summary>
        /// Holds the text identifier of the job in progress, so the executor handler knows which
        /// checklist item gets the result.
        /// </summary>
        private string actTestString = "";
        /// <summary>
        /// Filled in the same loop and order as ModuleList, so one index selects both the displayed
        /// entry and its serial.
        /// </summary>
        private List<string> _serialNumbers = new List<string>();
        private int _selectedModuleIndex;
        private ObservableCollection<string> moduleList = new ObservableCollection<string>();


        public override string Name => NineFocusText.SbCondAdjustmentTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;
        /// <summary>
        /// Each read builds new option instances through CreateOptions.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();


        public bool NeedsDeviceGuiAttention { get; set; }

        public bool TestIsRunning {
            get => testIsRunning;
            set {
                testIsRunning = value;
                RaisePropertyChanged(nameof(TestIsRunning));
            }
        }

        public ObservableCollection<string> ModuleList {
            get => moduleList;
            set {
                moduleList = value;
                RaisePropertyChanged(nameof(ModuleList));
            }
        }

        public int SelectedModuleIndex {
            get => _selectedModuleIndex;
            set {
                _selectedModuleIndex = value;
                RaisePropertyChanged(nameof(SelectedModuleIndex));                
            }
        }



        #region ConstructorDestructor

        public SbDesCondAdjustmentActivity(IRecordService recordService, IMethodExecutor methodExecutor, ICore core, INineFocusActivityHelper nineFocusActivityHelper, AdjustmentXmlHelper adjustmentXmlHelper, XmlHelper xmlHelper, IDeviceCommunication deviceCommunication, INineFocusBaseModuleManager nineFocusBaseModuleManager) : base(ChecklistActivityState.AwaitingStart, recordService)
        {
            _nineFocusActivityHelper = nineFocusActivityHelper;
            MethodExecutor = methodExecutor;
            _adjustmentXmlHelper = adjustmentXmlHelper;
            _xmlHelper = xmlHelper;
            _deviceCommunication = deviceCommunication;
            _nineFocusBaseModuleManager = nineFocusBaseModuleManager;
            _core = core;
        }

        #endregion


        #region Methods


        /// <summary>
        /// Each call returns new option objects, so items never share checked state; "NA" starts
        /// checked as the default answer.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed },
                new ChecklistItemOption { Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed },
                new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable, IsChecked = true }
            };
        }


        protected override void OnDeactivate()
        {
            // Stops any running executor method before the base class deactivates the activity.
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }


        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Without a connected core, the activity completes at once, without subscribing to the
            // executor or changing state.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            // Outside a workflow, nothing else moves the activity to Started, so it is set here.
            if (!IsPartOfAWorkflow)
            {
                State = ChecklistActivityState.Started;
            }
            // Detached in OnCancelAsync; each activation adds one handler.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;

            await base.OnActivatedAsync(cancellationToken);
        }


        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // If the module manager is null, _foundModules stays null and both lists stay empty.
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.SbDesCond);
            if (_foundModules != null)
                foreach (var actModuleDefinition in _foundModules.ToList())
                {
                    // A module on channel 2 with serial "A1" appears as "<Channel text>: 2    <SNR
                    // text>: A1".
                    ModuleList.Add(NineFocusText.Channel + ": " + actModuleDefinition.ModuleChannel + "    " + NineFocusText.SNR + ": " + actModuleDefinition.ModuleSerialNumber );
                    _serialNumbers.Add(actModuleDefinition.ModuleSerialNumber);
                }

            // With an empty list this still selects 0; ElementAt then throws in
            // StartAdjustmentJob, which catches it and fails the item.
            SelectedModuleIndex = 0;

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// &amp;&amp; binds before ||, so this is true in Started with remark text or any checked
        /// option, or in ReadyToFinish. Because "NA" starts checked, Started reports unsaved data
        /// once items exist.
        /// </summary>
        public override bool HasUnsavedData => State==ChecklistActivityState.Started && (Remark.Length>0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked))) || State == ChecklistActivityState.ReadyToFinish;

        protected override async Task OnCancelAsync()
        {
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }


        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other executor property changes are ignored.
            if (e.PropertyName == nameof(MethodExecutor.MethodExecutorState))
            {
                // Cancellation only ends the running state and leaves the checklist result
                // untouched.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }
                else if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState || MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    // Finish and error both record a result: only an executor Result of Passed
                    // counts as Passed, and everything else becomes Failed on the item named by
                    // actTestString.
                    _nineFocusActivityHelper.SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, actTestString, Checklist);
                    TestIsRunning = false;
                }
            }
        }


        protected override void OnReset()
        {
            string groupName = "NineFocus:Optional";

            // A new array on each reset drops earlier choices and gives a single optional item
            // "A)" for Ntc30k.
            _items = new ChecklistItem[]
            {
                new ChecklistItem("A)", NineFocusText.Ntc30k, groupName, CreateOptions())
            };

            base.OnReset();
        }


        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }


        protected override void CreateRecord()
        {
            string testName = NineFocusText.AdjustmentsTitle + " " + NineFocusText.SbCondAdjustmentTitle;

            // Passes the module list, serials and selected index so the helper can tie the record
            // to the chosen module.
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules, _serialNumbers, SelectedModuleIndex, Remark, testName);
        }



        /// <summary>
        /// Only SbDesCondNtc30kAdjustment triggers any device work.
        /// </summary>
        public async Task StartAdjustmentJob(NineFocusTest index)
        {
            try
            {
                TestIsRunning = true;

                if (index == NineFocusTest.SbDesCondNtc30kAdjustment)
                {
                    // Makes the view model show the check-and-adjust instruction while the job
                    // runs.
                    NeedsDeviceGuiAttention = true;

                    var xmlCore = _adjustmentXmlHelper.CreateAdjustmentXml(NineFocusTest.SbDesCondNtc30kAdjustment);
                    // Sets the "snr" value under "param" to the selected module's serial, so the
                    // pushed XML names that module.
                    _xmlHelper.ChangeXmlValue(ref xmlCore, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                    xmlCore.Save(CommonBaseConstants.StdTempPath + @"\import.xml");
                    // Awaited, so the file is on the device before the executor method starts.
                    await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.INIFFSv, @"import.xml", CommonBaseConstants.StdTempPath + @"\import.xml");

                    // Returns when the executor call ends; the pass or fail result comes through
                    // MethodExecutorOnPropertyChanged.
                    await DoNineFocusAdjustment(NineFocusTest.SbDesCondNtc30kAdjustment, NineFocusText.Ntc30k);
                }

            }
            catch (Exception e)
            {
                // Exceptions are written to the console, fail the adjustment's item, end the
                // running state and are never passed on to the caller.
                Console.WriteLine(e);
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed, NineFocusText.Ntc30k, Checklist);
                TestIsRunning = false;
            }
        }


        /// <summary>
        /// Always true, so proceeding depends only on the running state and validation errors in
        /// the view model.
        /// </summary>
        public bool AreAllMandatoryTestsDone() => true;


        private async Task DoNineFocusAdjustment(NineFocusTest actJob, string textIdentifier)
        {
            // actTestString must be set before execution, because the state handler reads it when
            // the method finishes.
            TestIsRunning = true;
            actTestString = textIdentifier;
            // Resets the item to NotAvailable so an earlier outcome does not stay visible during
            // the new run.
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            // Runs the executor on a thread-pool thread, using the activity's cancellation token
            // and no extra argument.
            await Task.Run(async () => { await MethodExecutor.ExecuteMethod(actJob, null, cancellationToken: CancellationTokenSource.Token); });
        }

        #endregion

    }
}
