/*
 * Runs two optional functional tests, the digital input test and the stirrer test, against a DMM
 * module connected to the device, and records them as a checklist report. On initialization it
 * asks the module manager for connected DMM modules and fills a display list and a channel list in
 * the same order. SelectedModuleIndex picks the channel from that list. Starting a test raises
 * TestIsRunning, marks the checklist item not available, writes a channel-specific XML template to
 * a temporary import file, pushes it to the device, then runs the method through the method
 * executor. The executor's PropertyChanged events set the result, store the result XML per test
 * and clear the running flag. Those stored results go into the report's bin entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.WorkflowHelpers;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.Dmm
{
    public class DmmTestsActivity : ChecklistReportActivity
    {
        
        
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;

        private TestXmlTemplates _testXmlTemplates;
        
        /// <summary>
        /// Holds the last result XML reported by the executor for each test type.
        /// AddMoreActivityResultData passes it to the report helper.
        /// </summary>
        private Dictionary<NineFocusTest, XDocument> _methodResultDictionary;
        private ChecklistItem[] _items;
        private readonly ICore _core;
        private INineFocusActivityHelper _nineFocusActivityHelper;
        private XmlHelper _xmlHelper;
        private readonly IDeviceCommunication _deviceCommunication;

        /// <summary>
        /// Holds one entry per started test, keyed by test. StartFunctionTestJob resets the entry
        /// to null before each run.
        /// </summary>
        private Dictionary<NineFocusTest, XDocument> _usedCertificationToolData = new Dictionary<NineFocusTest, XDocument>();

        public override string Name => NineFocusText.DmmOptionalTitle;
        public override IEnumerable<IChecklistItem> Checklist => _items;
        /// <summary>
        /// CreateOptions builds new option objects on every read, so callers never share option
        /// instances.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();


        
        /// <summary>
        /// Creates three options mapped to Passed, Failed and NotAvailable, with NotAvailable
        /// pre-checked. OnReset calls this once per checklist item, so each item gets its own
        /// instances.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption {Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable, IsChecked = true}
            };
        }
        
        public IMethodExecutor MethodExecutor;
        public bool NeedsDeviceGuiAttention { get; set; } = 
false;

        private bool _anodeIsWorking;
        
        /// <summary>
        /// The setter raises TestIsRunning on every assignment, even when the value is unchanged.
        /// The view models listen for this to enable or disable their commands.
        /// </summary>
        private bool testIsRunning = false;
        public bool TestIsRunning
        {
            get => testIsRunning;
            set
            {
                testIsRunning = value;
                RaisePropertyChanged("TestIsRunning");
            }
        }

        private List<INineFocusModuleDefinition> _foundModules;
        /// <summary>
        /// Holds the text identifier of the test last started by DoNineFocusJob. The executor
        /// handler and the exception path use it to find which checklist item to mark.
        /// </summary>
        private string actTestString = "";
        private int _selectedModuleIndex;
        /// <summary>
        /// These are the channel numbers of the found modules, kept parallel to ModuleList so one
        /// index addresses both.
        /// </summary>
        private List<int> _channels = new List<int>();
        
        private ObservableCollection<string> moduleList = new ObservableCollection<string>();
        public ObservableCollection<string> ModuleList
        {
            get => moduleList;
            set
            {
                moduleList = value;
                RaisePropertyChanged("ModuleList");
            }
        }
        
        public int SelectedModuleIndex
        {
            get => _selectedModuleIndex;
            set
            {
                _selectedModuleIndex = value;
                RaisePropertyChanged("SelectedModuleIndex");
            }
        }

        /// <summary>
        /// Cancels any running executor method when the activity is deactivated, before base
        /// deactivation runs.
        /// </summary>
        protected override void OnDeactivate()
        {
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }

        public DmmTestsActivity(IRecordService recordService, IMethodExecutor methodExecutor, ICore core, INineFocusActivityHelper nineFocusActivityHelper, INineFocusBaseModuleManager nineFocusBaseModuleManager, XmlHelper xmlHelper, TestXmlTemplates testXmlTemplates, IDeviceCommunication deviceCommunication) : base(ChecklistActivityState.AwaitingStart, recordService)
        {
            _nineFocusBaseModuleManager = nineFocusBaseModuleManager;
            _nineFocusActivityHelper = nineFocusActivityHelper;
            MethodExecutor = methodExecutor;
            _core = core;
            _xmlHelper = xmlHelper;
            _testXmlTemplates = testXmlTemplates;
            _deviceCommunication = deviceCommunication;
            _methodResultDictionary = new Dictionary<NineFocusTest, XDocument>();
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // If the module manager is null or returns null, ModuleList and _channels stay empty.
            // Each found module adds one display line and one channel, in the same order.
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.Dmm);
            if (_foundModules != null)
            {
                foreach (var module in _foundModules)
                {
                    ModuleList.Add(
                        $"{NineFocusText.Channel}: {module.ModuleChannel}    {NineFocusText.SNR}: {module.ModuleSerialNumber}");
                    _channels.Add(module.ModuleChannel);
                }
            }

            // Selects the first entry, which is valid for both ModuleList and _channels because
            // they were filled together.
            SelectedModuleIndex = 0;
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // When the core is not connected, the activity completes at once. It neither enters
            // Started nor subscribes to the executor.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            State = ChecklistActivityState.Started;
            // This subscription is what lets test completion clear TestIsRunning and set the
            // checklist result. It is removed again in OnCancelAsync.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnCancelAsync()
        {
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        /// <summary>
        /// Only MethodExecutorState changes are handled. A cancelled run only clears the running
        /// flag, while a finished or error run also records a result.
        /// </summary>
        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
             
            
            if (e.PropertyName == "MethodExecutorState")
            {
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState || MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    // Every outcome other than Passed, including the error state, is recorded as
                    // Failed against the item named by actTestString.
                    _nineFocusActivityHelper.SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, actTestString, Checklist);
                    if (MethodExecutor.ResultXml != null)
                    {
                        // The dictionary is keyed by the executor's TestType, so rerunning a test
                        // overwrites its earlier XML. A null ResultXml leaves the previous entry
                        // in place.
                        _methodResultDictionary[MethodExecutor.TestType] = MethodExecutor.ResultXml;
                    }
                    
                    TestIsRunning = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the two checklist items, A) for the digital input test and B) for the stirrer
        /// test, in the NineFocus:Optional group. Each gets fresh options before the base reset
        /// runs.
        /// </summary>
        protected override void OnReset()
        {
            var group = "NineFocus:Optional";
            var items = new List<ChecklistItem>();
            items.Add(new ChecklistItem("A)", NineFocusText.DigitalInputTest, group, CreateOptions(), false, NineFocusText.DigitalInputIsFunctional));
            items.Add(new ChecklistItem("B)", NineFocusText.StirrerTest, group, CreateOptions(), false, NineFocusText.StirrerTestIsSuccessful));

            _items = items.ToArray();

            base.OnReset();
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, ReadyToFinish always counts as unsaved. In
        /// Started it counts only if a remark was entered or some item has a checked option.
        /// </summary>
        public override bool HasUnsavedData => State == ChecklistActivityState.Started && (Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked))) || State == ChecklistActivityState.ReadyToFinish;

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }
        
        /// <summary>
        /// Sets TestIsRunning first, so the view model disables its test buttons before any
        /// awaiting. On success the flag stays set here, and MethodExecutorOnPropertyChanged clears
        /// it. If XML preparation, the push or the executor throws, the error is written to the
        /// console, the current item is marked Failed and the flag is cleared.
        /// </summary>
        public async Task StartFunctionTestJob(NineFocusTest index)
        {
            try
            { 
                 
                TestIsRunning = true;
                switch (index)
                {
                    
                    case NineFocusTest.StirrerTest:
                        // The view model reads this flag to show the check-and-test instruction
                        // while the stirrer test runs.
                        NeedsDeviceGuiAttention = true;
                        _usedCertificationToolData[NineFocusTest.StirrerTest] = null;
                        await DoNineFocusJob(NineFocusTest.StirrerTest, NineFocusText.StirrerTest);
                        break;
                    case NineFocusTest.DigitalInputTest:
                        NeedsDeviceGuiAttention = true;
                        _usedCertificationToolData[NineFocusTest.DigitalInputTest] = null;
                        await DoNineFocusJob(NineFocusTest.DigitalInputTest, NineFocusText.DigitalInputTest);
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed, actTestString, Checklist);
                TestIsRunning = false;
            }
        }

        public bool AreAllMandatoryTestsDone()
        {
            return true;
        }

        protected override void CreateRecord()
        {
        }

        /// <summary>
        /// Marks the item NotAvailable while the test is running. The same temporary import file
        /// serves both tests and is overwritten on each run.
        /// </summary>
        private async Task DoNineFocusJob(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);

            //PushingXml1
            if (actJob == NineFocusTest.StirrerTest)
            {
                XDocument testCertificationToolXml = _testXmlTemplates.GetEasyMixChannelIdXml();
                // The selected channel is written into the template twice, as a plain value and as
                // an enum name. For example, with _channels [3, 5] and SelectedModuleIndex 1,
                // channel_id becomes "5" and the reflection value becomes "eChannelId_5".
                _xmlHelper.ChangeXmlValue(ref testCertificationToolXml, "param", "channel_id", _channels[SelectedModuleIndex].ToString());
                _xmlHelper.ChangeReflectionValue(ref testCertificationToolXml, "channel_id", "eChannelId_" + _channels[SelectedModuleIndex]);
                // The document is saved as import.xml under the standard temp path. It is then
                // pushed under the same name to the device's PreCommonData area, using the
                // activity's cancellation token.
                testCertificationToolXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.PreCommonData, "import.xml", CommonBaseConstants.StdTempPath +  "\\import.xml");
            }
            
            if (actJob == NineFocusTest.DigitalInputTest)
            {
                XDocument testCertificationToolXml = _testXmlTemplates.GetDigitalInputChannelIdXml();
                _xmlHelper.ChangeXmlValue(ref testCertificationToolXml, "param", "channel_id", _channels[SelectedModuleIndex].ToString());
                _xmlHelper.ChangeReflectionValue(ref testCertificationToolXml, "channel_id", "eChannelId_" + _channels[SelectedModuleIndex]);
                testCertificationToolXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.PreCommonData, "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");
            }
            
            
            
            // The executor method runs on a thread-pool task. Awaiting it means DoNineFocusJob,
            // and so StartFunctionTestJob, finishes only when the executor call returns.
            await Task.Run(async () =>
            {
                 
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }

        public override bool SetConfiguration(object nineFocusActivityConf)
        {
            var channels = new List<string>();
            // The channel list, module list and selected index are passed by ref, so the helper
            // can replace them without going through the property setters. The generic
            // SetConfiguration notification afterwards makes the view model refresh its bindings
            // instead.
            bool returnVal = NineFocusWorkflowHelper.SetChannelConfiguration(nineFocusActivityConf, ref _channels, ref moduleList, ref channels, ref _selectedModuleIndex);
            RaisePropertyChanged("SetConfiguration");
            return returnVal;
        }

        public override object GetConfiguration()
        {
            // The configuration carries the activity name and marks the module channel as
            // undefined.
            return new NineFocusActivityConfiguration(Name) {ModulChannel = NineFocusActivityConfiguration.UNDEFINED};
        }

        protected override void AddMoreActivityResultData(ref BinSection BinEntry)
        {
            NineFocusActivityReportHelper.AddModulTypeToBinEntry(ModuleType.Dmm, ref BinEntry);
            //unknown serial no for DMM ? "set to default"
            NineFocusActivityReportHelper.AddSerialNoToBinEntry("-", ref BinEntry);
            // The channel is looked up at SelectedModuleIndex in the same way as when the XML is
            // prepared, so the report names the channel the test was pushed to.
            NineFocusActivityReportHelper.AddChannelToBinEntry(_channels[SelectedModuleIndex].ToString(), ref BinEntry);
            NineFocusActivityReportHelper.AddMethodResultsToBinEntry(this, ref BinEntry, _methodResultDictionary);
            NineFocusActivityReportHelper.AddMethodResultToolDataToBinEntry(this, ref BinEntry, _usedCertificationToolData);
        }
    }
}
