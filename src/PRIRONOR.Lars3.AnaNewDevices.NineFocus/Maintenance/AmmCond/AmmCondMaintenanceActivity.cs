/*
 * Runs a maintenance checklist for AmmCond modules on a connected device. It lists the connected
 * modules and the calibration kit files found in the config folder, then runs up to four tests
 * against the selected module. For each test, StartJob fills a maintenance XML template with the
 * module serial number or channel and the values from the chosen kit file, saves it as import.xml,
 * pushes it to the device temp directory and starts the method executor. The executor reports back
 * through its PropertyChanged event, which writes Passed or Failed into the checklist item named
 * by the last started job and keeps the result XML for each test. Those results and the kit data
 * used go into the record's binary section, and the module and kit selections can be exported to
 * and restored from a workflow configuration.
 */
using PRIRONOR.Lars3.Activity;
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
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmCond
{
    /// <summary>
    /// Checklist activity that also hands out and accepts a workflow configuration holding the
    /// selected module and kit indices.
    /// </summary>
    public class AmmCondMaintenanceActivity : ChecklistReportActivity, IWorkflowConfiguratorActivity
    {
        /// <summary>
        /// Built by OnReset; it is null until OnReset runs, and Checklist returns this array
        /// directly.
        /// </summary>
        protected ChecklistItem[] _items;

        private readonly ICore _core;
        private INineFocusActivityHelper _nineFocusActivityHelper;
        public IMethodExecutor MethodExecutor;
        private MaintenanceXmlHelper _maintenanceXmlHelper;
        /// <summary>
        /// Checklist text of the job last started by DoNineFocusJob. The executor state handler
        /// uses it to choose which item receives the result, so only one job's result can be routed
        /// at a time.
        /// </summary>
        private string actTestString = "";
        private bool testIsRunning;

        private readonly IDeviceCommunication _deviceCommunication;
        private XmlHelper _xmlHelper;

        /// <summary>
        /// Last result XML for each test type. A rerun overwrites the earlier entry, and a run that
        /// returns no XML leaves the previous entry in place.
        /// </summary>
        private Dictionary<NineFocusTest, XDocument> _methodResultDictionary;
        /// <summary>
        /// Kit data used by each test. The stirrer test stores null because it uses no kit file.
        /// </summary>
        private Dictionary<NineFocusTest, XDocument> _usedCertificationToolData = new Dictionary<NineFocusTest, XDocument>();
        /// <summary>
        /// Display strings for selection. Entry i belongs to the file at position i of
        /// MeterToolFileList when both were filled by the same call.
        /// </summary>
        public List<string> MeterToolFilesSnrList { get; set; } = new List<string>();
        private List<string> MeterToolFileList = new List<string>();
        public List<string> IsfetToolFilesSnrList { get; set; } = new List<string>();
        private List<string> IsfetToolFileList = new List<string>();

        /// <summary>
        /// Modules the module manager reports as connected; it stays null if no manager was
        /// injected.
        /// </summary>
        private List<INineFocusModuleDefinition> _foundModules;
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        /// <summary>
        /// _channels and _serialNumbers run parallel to ModuleList, with one entry per found
        /// module, and all three are indexed by SelectedModuleIndex.
        /// </summary>
        private List<int> _channels = new List<int>();
        private List<string> _serialNumbers = new List<string>();
        private ObservableCollection<string> moduleList = new ObservableCollection<string>();
        private int _selectedModuleIndex;
        /// <summary>
        /// Indices into the meter kit list for the internal and external NTC tests. Keeping them
        /// separate lets each NTC test use a different meter kit.
        /// </summary>
        private int _selectedMeterToolSnrIndex;
        private int _selectedMeterTool2SnrIndex;
        private int _selectedIsfetToolSnrIndex;

        /// <summary>
        /// The checklist starts in AwaitingStart, and the result dictionary is created empty so the
        /// state handler can write into it at once.
        /// </summary>
        public AmmCondMaintenanceActivity(PRIRONOR.Lars3.Record.IRecordService recordService
            , IMethodExecutor methodExecutor
            , ICore core
            , INineFocusActivityHelper nineFocusActivityHelper
            , MaintenanceXmlHelper maintenanceXmlHelper
            , XmlHelper xmlHelper
            , IDeviceCommunication deviceCommunication
            , INineFocusBaseModuleManager nineFocusBaseModuleManager)
            : base(PRIRONOR.Lars3.Activity.Checklist.ChecklistActivityState.AwaitingStart, recordService)
        {
            _nineFocusActivityHelper = nineFocusActivityHelper;
            MethodExecutor = methodExecutor;
            _maintenanceXmlHelper = maintenanceXmlHelper;
            _xmlHelper = xmlHelper;
            _deviceCommunication = deviceCommunication;
            _nineFocusBaseModuleManager = nineFocusBaseModuleManager;

            _core = core;

            _methodResultDictionary = new Dictionary<NineFocusTest, XDocument>();
        }

        public override string Name
        {
            get
            {
                return NineFocusText.AmmCondTestTitle;
            }
        }


        public override IEnumerable<IChecklistItem> Checklist { get { return this._items; } }
        /// <summary>
        /// A new option array is built on each read, so callers never share option objects with the
        /// items.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions { get { return CreateOptions(); } }
        /// <summary>
        /// Set by both NTC tests before they run; nothing in this class sets it back to false.
        /// </summary>
        public bool NeedsDeviceGuiAttention { get; set; }

        /// <summary>
        /// Each set raises a change notification, even when the value does not change.
        /// </summary>
        public bool TestIsRunning
        {
            get { return testIsRunning; }
            set
            {
                testIsRunning = value;
                RaisePropertyChanged("TestIsRunning");
            }
        }

        public ObservableCollection<string> ModuleList
        {
            get { return moduleList; }
            set
            {
                moduleList = value;
                RaisePropertyChanged("ModuleList");
            }
        }

        public int SelectedModuleIndex
        {
            get { return _selectedModuleIndex; }
            set
            {
                _selectedModuleIndex = value;
                RaisePropertyChanged("SelectedModuleIndex");
            }
        }

        public int SelectedMeterToolSnrIndex
        {
            get { return _selectedMeterToolSnrIndex; }
            set
            {
                _selectedMeterToolSnrIndex = value;
                RaisePropertyChanged("SelectedMeterToolSnrIndex");
            }
        }

        public int SelectedMeterTool2SnrIndex
        {
            get { return _selectedMeterTool2SnrIndex; }
            set
            {
                _selectedMeterTool2SnrIndex = value;
                RaisePropertyChanged("SelectedMeterTool2SnrIndex");
            }
        }

        public int SelectedIsfetToolSnrIndex
        {
            get { return _selectedIsfetToolSnrIndex; }
            set
            {
                _selectedIsfetToolSnrIndex = value;
                RaisePropertyChanged("SelectedIsfetToolSnrIndex");
            }
        }

        /// <summary>
        /// Hands the checklist, found modules, serial numbers and selected module index to the
        /// helper, which builds the record under the title from GetRecordName.
        /// </summary>
        protected override void CreateRecord()
        {
            var name = GetRecordName();
            _nineFocusActivityHelper.CreateModuleRecord(this.GetType().FullName, Checklist, _foundModules, _serialNumbers, this.SelectedModuleIndex, Remark, name);
        }

        /// <summary>
        /// Virtual, so a derived activity can give its record another title.
        /// </summary>
        protected virtual string GetRecordName()
        {
            return NineFocusText.MaintenanceTitle + " " + NineFocusText.AmmCondMaintenanceTitle;
        }

        /// <summary>
        /// Each call returns new option objects with NA checked, so every item starts as not
        /// available until a test sets a result.
        /// </summary>
        protected static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption {Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed },
                new ChecklistItemOption {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable, IsChecked = true},
            };
        }

        /// <summary>
        /// Cancels any running executor method before the base deactivation, so a job does not keep
        /// running after the activity is left.
        /// </summary>
        protected override void OnDeactivate()
        {
            MethodExecutor.Cancel();

            base.OnDeactivate();
        }

        /// <summary>
        /// Create an list of serialnumbers which are available by using the calibkit_meter files
        /// </summary>
        private void CreateMeterToolFileList(string path, string containsString)
        {
            // The file list is replaced on each call, while the SNR display list below is appended
            // to and never cleared.
            MeterToolFileList = Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();

            foreach (var item in MeterToolFileList)
            {
                // The SNR is the text before the first underscore in the full path, cut to its
                // last path segment. For example, 1234_calibkit_meter.xml in a folder whose path
                // has no underscore gives "Meter SNR: 1234". A match always holds the underscore
                // of the search text, so IndexOf never returns -1 here.
                MeterToolFilesSnrList.Add("Meter SNR: " + Path.GetFileName(item.Substring(0, item.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        /// <summary>
        /// Create an list of serialnumbers which are available by using the calibkit_cond_ISFET files
        /// </summary>
        private void CreateIsfetToolFileList(string path, string containsString)
        {
            // Works like the meter list but for ISFET kit files: the file list is replaced and the
            // SNR list is appended to.
            IsfetToolFileList = Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();

            foreach (var item in IsfetToolFileList)
            {
                // Takes the text before the first underscore of the path, as the meter list does,
                // and adds an "ISFET SNR: " prefix.
                IsfetToolFilesSnrList.Add("ISFET SNR: " + Path.GetFileName(item.Substring(0, item.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Without a connected core the activity completes at once and never subscribes to
            // executor events.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            if (!IsPartOfAWorkflow) // Workflow sets state differently!
            {
                State = ChecklistActivityState.Started;
            }

            // Subscribed before the base activation, so results of any job started afterwards
            // reach the checklist.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;

            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // A null manager leaves _foundModules null and all module lists empty.
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.AmmCond);

            if (_foundModules != null)
            {
                foreach (var foundModule in _foundModules)
                {
                    // For channel 2 with serial A1 the entry is the channel text, ": 2", four
                    // spaces, the SNR text and ": A1".
                    ModuleList.Add(NineFocusText.Channel + ": " + foundModule.ModuleChannel + "    " + NineFocusText.SNR + ": " + foundModule.ModuleSerialNumber);
                    _serialNumbers.Add(foundModule.ModuleSerialNumber);
                    _channels.Add(foundModule.ModuleChannel);
                }
            }

            // Index 0 is chosen even when no module or kit was found. A job started in that state
            // hits an empty list, and StartJob's catch marks its item failed.
            SelectedModuleIndex = 0;
            SelectedMeterToolSnrIndex = 0;
            SelectedIsfetToolSnrIndex = 0;

            // Both kit lists read the same config folder and differ only in the text their file
            // names must contain.
            CreateMeterToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");
            CreateIsfetToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_cond_ISFET");

            await base.OnInitializeAsync(cancellationToken);
        }

        public override bool HasUnsavedData
        {
            get
            {
                // Unsaved means started with a remark or any checked option, or ready to finish.
                // Each item starts with NA checked, so in Started this is true as soon as items
                // exist.
                return (State == PRIRONOR.Lars3.Activity.Checklist.ChecklistActivityState.Started && (Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked))))
                       || State == PRIRONOR.Lars3.Activity.Checklist.ChecklistActivityState.ReadyToFinish;
            }
        }

        protected override async Task OnCancelAsync()
        {
            // Removes the handler added in OnActivatedAsync, so a cancelled activity stops
            // receiving executor results.
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only executor state changes matter; other property notifications are ignored.
            if (e.PropertyName != "MethodExecutorState") return;

            // A cancel only clears the running flag. The item keeps the NotAvailable that
            // DoNineFocusJob set before the run.
            if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
            {
                TestIsRunning = false;
            }

            if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState ||
                MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
            {
                // An error state also counts as Failed, and any executor result other than Passed
                // maps to Failed. The item is picked by actTestString, the text of the job last
                // started.
                _nineFocusActivityHelper.SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, actTestString, Checklist);

                if (MethodExecutor.ResultXml != null)
                {
                    // Keyed by the executor's test type, so each test keeps only its latest XML.
                    _methodResultDictionary[MethodExecutor.TestType] = MethodExecutor.ResultXml;
                }
                TestIsRunning = false;
            }
        }

        protected override void OnReset()
        {
            // The first three items are mandatory, and they are the ones AreAllMandatoryTestsDone
            // checks; the stirrer item is optional.
            var contextid = "NineFocus:Mandatory";
            // A new array replaces the earlier items, so a reset discards all results, and each
            // item gets its own option set.
            _items = new ChecklistItem[]{
                new ChecklistItem("A)", NineFocusText.Conductivity,   contextid,CreateOptions()),
                new ChecklistItem("B)", NineFocusText.InclNtc30k, contextid, CreateOptions()),
                new ChecklistItem("C)", NineFocusText.ExternalNtc30k, contextid, CreateOptions()),
                new ChecklistItem("D)", NineFocusText.StirrerTest, "NineFocus:Optional", CreateOptions()),
            };

            base.OnReset();
        }
        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        /// <summary>
        /// Every branch follows the same order: template, module identity, kit values, save, push,
        /// run. The selected module and kit indices must point into their lists, or the catch below
        /// marks the item failed.
        /// </summary>
        public async Task StartJob(NineFocusTest index)
        {
            try
            {
                // Set before any work, so the job shows as running while the file is prepared and
                // pushed.
                TestIsRunning = true;

                switch (index)
                {
                    case NineFocusTest.StirrerTest:
                        {
                            // No kit file is used, so null is stored to record that this run had
                            // no tool data.
                            _usedCertificationToolData[NineFocusTest.StirrerTest] = null;
                            var stirrerXml = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.StirrerTest);
                            // The stirrer job is addressed by channel id, while the other tests
                            // use the module serial number.
                            _xmlHelper.ChangeXmlValue(ref stirrerXml, "param", "channel_id", _channels[SelectedModuleIndex].ToString());
                            // All tests share this one temp file name, so each start overwrites it
                            // before pushing.
                            stirrerXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                            // The push uses the activity's token, so cancelling the activity also
                            // stops the upload.
                            await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.TempDir, "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");
                            await DoNineFocusJob(NineFocusTest.StirrerTest, NineFocusText.StirrerTest);
                            break;
                        }
                    case NineFocusTest.ConductivityMaintenance:

                        var conductivityMaintenanceXml = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.ConductivityMaintenance);
                        // The kit file is chosen by SelectedIsfetToolSnrIndex, which must lie
                        // within IsfetToolFileList.
                        var condISFETToolData = _xmlHelper.GetToolXml(IsfetToolFileList.ElementAt(SelectedIsfetToolSnrIndex));
                        _usedCertificationToolData[NineFocusTest.ConductivityMaintenance] = condISFETToolData;
                        _xmlHelper.ChangeXmlValue(ref conductivityMaintenanceXml, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        // The bulk ISFET calibration values are copied first. Then each certified
                        // resistor value below is read by its key from the kit data and written
                        // under the same key in the job XML.
                        _xmlHelper.ChangeAllCalibIsfetValues(condISFETToolData, ref conductivityMaintenanceXml);

                        string key = "Conductivity 10 Ω";
                        _xmlHelper.ChangeResistorCertValues(ref conductivityMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(condISFETToolData, key));
                        key = "Conductivity 150 Ω";
                        _xmlHelper.ChangeResistorCertValues(ref conductivityMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(condISFETToolData, key));
                        key = "Conductivity 1.5 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref conductivityMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(condISFETToolData, key));
                        key = "Conductivity 15 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref conductivityMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(condISFETToolData, key));
                        key = "Conductivity 150 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref conductivityMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(condISFETToolData, key));
                        key = "Conductivity 1 MΩ";
                        _xmlHelper.ChangeResistorCertValues(ref conductivityMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(condISFETToolData, key));

                        conductivityMaintenanceXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.TempDir, "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusJob(NineFocusTest.ConductivityMaintenance, NineFocusText.Conductivity);

                        break;
                    case NineFocusTest.InternalNtc30kMaintenance:
                        // Marks that the device display needs the user during this test.
                        NeedsDeviceGuiAttention = true;
                        // The internal NTC test reads its meter kit through the first meter
                        // selection.
                        var sensorToolData = _xmlHelper.GetToolXml(MeterToolFileList.ElementAt(SelectedMeterToolSnrIndex));
                        _usedCertificationToolData[NineFocusTest.InternalNtc30kMaintenance] = sensorToolData;
                        var internalNtcMaintenanceXml = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.InternalNtc30kMaintenance);
                        _xmlHelper.ChangeXmlValue(ref internalNtcMaintenanceXml, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        // Meter calibration values are copied first, then five certified NTC
                        // resistor values, each read by key from the kit data and written under
                        // the same key.
                        _xmlHelper.ChangeAllCalibMeterValues(sensorToolData, ref internalNtcMaintenanceXml);

                        key = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref internalNtcMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(sensorToolData, key));
                        key = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref internalNtcMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(sensorToolData, key));
                        key = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref internalNtcMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(sensorToolData, key));
                        key = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref internalNtcMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(sensorToolData, key));
                        key = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref internalNtcMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(sensorToolData, key));

                        internalNtcMaintenanceXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.TempDir, "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusJob(NineFocusTest.InternalNtc30kMaintenance, NineFocusText.InclNtc30k);
                        break;
                    case NineFocusTest.ExternalNtc30kMaintenance:
                        NeedsDeviceGuiAttention = true;
                        // The external NTC test uses the second meter selection, so it can use a
                        // different meter kit than the internal test.
                        var sensorToolDataExternal = _xmlHelper.GetToolXml(MeterToolFileList.ElementAt(SelectedMeterTool2SnrIndex));
                        _usedCertificationToolData[NineFocusTest.ExternalNtc30kMaintenance] = sensorToolDataExternal;
                        var externalNtcMaintenanceXml = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.ExternalNtc30kMaintenance);
                        _xmlHelper.ChangeXmlValue(ref externalNtcMaintenanceXml, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(sensorToolDataExternal, ref externalNtcMaintenanceXml);

                        key = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref externalNtcMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(sensorToolDataExternal, key));
                        key = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref externalNtcMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(sensorToolDataExternal, key));
                        key = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref externalNtcMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(sensorToolDataExternal, key));
                        key = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref externalNtcMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(sensorToolDataExternal, key));
                        key = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref externalNtcMaintenanceXml, key, _xmlHelper.GetCertResistorValueFromToolFile(sensorToolDataExternal, key));

                        externalNtcMaintenanceXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.TempDir, "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusJob(NineFocusTest.ExternalNtc30kMaintenance, NineFocusText.ExternalNtc30k);
                        break;
                    // A test value outside the four cases prepares and runs nothing.
                    default:
                        break;
                }

            }
            catch (Exception e)
            {
                // Any failure while building, pushing or running a job is written to the console,
                // fails the job's item and ends the running state. The caller gets no exception.
                Console.WriteLine(e);
                // Maps the test to its checklist text. Any value other than the first three falls
                // through to the external NTC item.
                var failedTest = index == NineFocusTest.StirrerTest ? NineFocusText.StirrerTest
                    : index == NineFocusTest.ConductivityMaintenance ? NineFocusText.Conductivity
                    : index == NineFocusTest.InternalNtc30kMaintenance ? NineFocusText.InclNtc30k : NineFocusText.ExternalNtc30k;
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed, failedTest, Checklist);
                TestIsRunning = false;
            }
        }

        /// <summary>
        /// Outside a workflow this is always true. Inside one, all three mandatory items must hold
        /// a result other than NotAvailable; Failed counts as done, and the optional stirrer is not
        /// checked.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            return !IsPartOfAWorkflow || (_nineFocusActivityHelper.GetResult(NineFocusText.Conductivity, Checklist) != ExecutorResult.NotAvailable
                                          && _nineFocusActivityHelper.GetResult(NineFocusText.InclNtc30k, Checklist) !=
                                          ExecutorResult.NotAvailable
                                          && _nineFocusActivityHelper.GetResult(NineFocusText.ExternalNtc30k, Checklist) !=
                                          ExecutorResult.NotAvailable);
        }


        private async Task DoNineFocusJob(NineFocusTest actJob, string textIdentifier)
        {
            // StartJob also sets this flag, so the job is marked running whichever way it starts.
            TestIsRunning = true;
            // Stored before the run, so the state handler routes the finished result to this item.
            actTestString = textIdentifier;
            // Clears any earlier result, so a rerun shows not available until the executor
            // reports.
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            // The executor call runs on a thread pool thread. The pass or fail result reaches the
            // checklist through the PropertyChanged handler, not through this await.
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });

        }

        public override bool SetConfiguration(object nineFocusActivityConf)
        {
            // The helper writes the channels, module list, serial numbers and module index through
            // references, so it works directly on this activity's fields.
            var success = NineFocusWorkflowHelper.SetChannelConfiguration(nineFocusActivityConf, ref _channels, ref moduleList, ref _serialNumbers, ref _selectedModuleIndex);

            // Raised whether or not the configuration could be applied.
            RaisePropertyChanged("SetConfiguration");

            var changeConfiguration = nineFocusActivityConf as NineFocusActivityConfiguration;

            // A failed channel setup, or an object of another type, rejects the rest of the
            // configuration; the helper has already run by this point.
            if (!success || changeConfiguration == null) return false;

            // One NTC kit index is applied to both meter selections, and only when it is defined
            // and lies within MeterToolFilesSnrList.
            if (changeConfiguration.SelectedToolSnrNtc30kIndex != NineFocusActivityConfiguration.UNDEFINED &&
                MeterToolFilesSnrList.Count > changeConfiguration.SelectedToolSnrNtc30kIndex)
            {
                SelectedMeterToolSnrIndex = changeConfiguration.SelectedToolSnrNtc30kIndex;
                SelectedMeterTool2SnrIndex = changeConfiguration.SelectedToolSnrNtc30kIndex;
            }

            // The ISFET index is checked against IsfetToolFileList, the file list rather than the
            // SNR display list.
            if (changeConfiguration.SelectedIsFetToolSnrIndex != NineFocusActivityConfiguration.UNDEFINED &&
                IsfetToolFileList.Count > changeConfiguration.SelectedIsFetToolSnrIndex)
            {
                SelectedIsfetToolSnrIndex = changeConfiguration.SelectedIsFetToolSnrIndex;
            }

            // A kit index that is undefined or out of range is skipped, and true is still
            // returned.
            return true;
        }

        public override object GetConfiguration()
        {
            // Sets only the name and an undefined channel; no kit selection is written here.
            return new NineFocusActivityConfiguration(this.Name)
            {
                ModulChannel = NineFocusActivityConfiguration.UNDEFINED
            };
        }

        public object GetWorkflowConfiguration()
        {
            // Carries the current kit selections, so SetConfiguration can restore them later.
            var configuration = new NineFocusActivityConfiguration(this.Name);
            configuration.ModulChannel = NineFocusActivityConfiguration.UNDEFINED; // for this activity not needed
            configuration.isOnlySelectedChannelAvailable = false;
            configuration.SelectedIsFetToolSnrIndex = _selectedIsfetToolSnrIndex;
            configuration.isOnlySelectedIsFetToolSnrAvailable = false;
            configuration.SelectedToolSnrNtc30kIndex = _selectedMeterToolSnrIndex;
            configuration.isOnlySelectedToolSnrNtc30kIndexAvailable = false;
            // Only one meter index fits, so when the two differ the second one wins. For example,
            // meter 0 and meter2 1 store 1, and SetConfiguration later sets both selections to 1.
            if (_selectedMeterToolSnrIndex != _selectedMeterTool2SnrIndex)
            {
                configuration.SelectedToolSnrNtc30kIndex = SelectedMeterTool2SnrIndex;
                configuration.isOnlySelectedToolSnrNtc30kIndexAvailable = false;
            }

            return configuration;
        }

        protected override void AddMoreActivityResultData(ref BinSection BinEntry)
        {
            // The selected module's serial number and channel are written, so SelectedModuleIndex
            // must lie within the module lists when the record is saved.
            NineFocusActivityReportHelper.AddModulTypeToBinEntry(ModuleType.AmmCond, ref BinEntry);
            NineFocusActivityReportHelper.AddSerialNoToBinEntry(_serialNumbers[SelectedModuleIndex], ref BinEntry);
            NineFocusActivityReportHelper.AddChannelToBinEntry(_channels[SelectedModuleIndex].ToString(), ref BinEntry);
            // Adds the latest result XML for each test and the kit data each test used, including
            // null for the stirrer.
            NineFocusActivityReportHelper.AddMethodResultsToBinEntry(this, ref BinEntry, _methodResultDictionary);
            NineFocusActivityReportHelper.AddMethodResultToolDataToBinEntry(this, ref BinEntry, _usedCertificationToolData);
        }
    }
}
