/*
 * Runs maintenance jobs on a connected module of the AmmPhRedoxIon type as a checklist activity: a
 * stirrer test, a mV test against a voltmeter tool, and NTC 30 kΩ and Pt1000 tests against a meter
 * tool. Initialization fills parallel lists of the connected modules' channels and serial numbers,
 * and scans the config data folder for tool files. StartMaintenanceJob builds a job XML, patches
 * it with the channel, serial and tool certificate values, saves it as import.xml, pushes it to
 * the device and runs the method through MethodExecutor. The executor's PropertyChanged event,
 * subscribed on activation, reports the outcome into the checklist and collects result XML for the
 * record's binary section.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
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
#endregion


namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmPhRedoxIon
{
    public class AmmPhRedoxIonMaintenanceActivity : ChecklistReportActivity, IWorkflowConfiguratorActivity
    {
        private INineFocusActivityHelper _nineFocusActivityHelper;
        /// <summary>
        /// Checklist returns this array as is. OnReset replaces it with a fresh set of four items,
        /// each with its own option instances.
        /// </summary>
        protected ChecklistItem[] _items;
        private readonly ICore _core;
        public IMethodExecutor MethodExecutor;
        private MaintenanceXmlHelper _maintenanceXmlHelper;
        private bool testIsRunning;
        private readonly IDeviceCommunication _deviceCommunication;
        private XmlHelper _xmlHelper;
        /// <summary>
        /// Latest result XML per test type, filled by MethodExecutorOnPropertyChanged. Running the
        /// same test again overwrites its entry, so only the last run of each test reaches the
        /// record.
        /// </summary>
        private Dictionary<NineFocusTest, XDocument> _methodResultDictionary;
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        /// <summary>
        /// Connected modules of this type as reported by the module manager. It stays null when
        /// there is no manager, and then the channel, serial and label lists stay empty.
        /// </summary>
        private List<INineFocusModuleDefinition> _foundModules;
        private int _selectedToolSnrNtc30kIndex;
        private int _selectedToolSnrPt1000Index;
        /// <summary>
        /// Index shared by ModuleList, _serialNumbers and _channels, which OnInitializeAsync fills
        /// in the same order. SetConfiguration also writes this field by ref, bypassing the
        /// property setter.
        /// </summary>
        private int _selectedModuleIndex;
        private int _selectedVoltMeterToolSnrIndex;

        public override string Name
        {
            get
            {
                return NineFocusText.AmmPhRedoxIonTestTitle;
            }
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

        public bool NeedsDeviceGuiAttention { get; set; }

        public bool TestIsRunning
        {
            get
            {
                return testIsRunning;
            }
            set
            {
                testIsRunning = value;
                RaisePropertyChanged("TestIsRunning");
            }
        }

        /// <summary>
        /// Text key of the checklist item whose job is in progress. DoNineFocusJob sets it and the
        /// executor event handler reads it, so only one job's result can be tracked at a time.
        /// </summary>
        private string actTestString = "";

        /// <summary>
        /// Display labels built in the same order as VoltMeterToolFileList, so one selected index
        /// addresses both lists.
        /// </summary>
        public List<string> VoltMeterToolFilesSnrList { get; set; } = new List<string>();

        /// <summary>
        /// Full paths of the voltmeter tool files. StartMaintenanceJob reads the file at
        /// SelectedVoltMeterToolSnrIndex from this list.
        /// </summary>
        private List<string> VoltMeterToolFileList = new List<string>();

        //meter
        public List<string> ToolFilesMeterSnrList { get; set; } = new List<string>();

        /// <summary>
        /// Full paths of the meter tool files. The NTC 30 kΩ and Pt1000 jobs both pick from this
        /// one list, each with its own selected index.
        /// </summary>
        private List<string> ToolFileMeterList = new List<string>();
        private List<int> _channels = new List<int>();
        /// <summary>
        /// Tool XML used by each test, written into the record by AddMoreActivityResultData. The
        /// stirrer test stores null because it uses no tool file.
        /// </summary>
        private Dictionary<NineFocusTest, XDocument> _usedCertificationToolData = new Dictionary<NineFocusTest, XDocument>();
        private List<string> _serialNumbers = new List<string>();
        private ObservableCollection<string> moduleList = new ObservableCollection<string>();

        /// <summary>
        /// Labels shown for the connected modules. A label's position matches the same position in
        /// _serialNumbers and _channels.
        /// </summary>
        public ObservableCollection<string> ModuleList
        {
            get
            {
                return moduleList;
            }
            set
            {
                moduleList = value;
                RaisePropertyChanged("ModuleList");
            }
        }

        /// <summary>
        /// Index into ToolFileMeterList for the NTC 30 kΩ job. The Pt1000 job has its own index
        /// into the same list.
        /// </summary>
        public int SelectedToolSnrNtc30kIndex
        {
            get
            {
                return _selectedToolSnrNtc30kIndex;
            }
            set
            {
                _selectedToolSnrNtc30kIndex = value;
                RaisePropertyChanged("SelectedToolSnrNtc30kIndex");
            }
        }

        public int SelectedToolSnrPt1000Index
        {
            get
            {
                return _selectedToolSnrPt1000Index;
            }
            set
            {
                _selectedToolSnrPt1000Index = value;
                RaisePropertyChanged("SelectedToolSnrPt1000Index");
            }
        }

        public int SelectedModuleIndex
        {
            get
            {
                return _selectedModuleIndex;
            }
            set
            {
                _selectedModuleIndex = value;
                RaisePropertyChanged("SelectedModuleIndex");
            }
        }

        /// <summary>
        /// Index into VoltMeterToolFileList, and into its label list VoltMeterToolFilesSnrList, for
        /// the mV job.
        /// </summary>
        public int SelectedVoltMeterToolSnrIndex
        {
            get
            {
                return _selectedVoltMeterToolSnrIndex;
            }
            set
            {
                _selectedVoltMeterToolSnrIndex = value;
                RaisePropertyChanged("SelectedVoltMeterToolSnrIndex");
            }
        }

        /// <summary>
        /// Returns Pass, Fail and NA options mapped to executor results, with NA checked by
        /// default. Each call builds new instances, so the checklist items never share option
        /// state. The ChecklistOptions getter also gets a new array on every access.
        /// </summary>
        protected static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[] { 
                                              new ChecklistItemOption { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed }, 
                                              new ChecklistItemOption { Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed }, 
                                              new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable, IsChecked = true } 
                                          };
        }

        /// <summary>
        /// Cancels any running executor method before the base class deactivates.
        /// </summary>
        protected override void OnDeactivate()
        {
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }

        /// <summary>
        /// Starts the activity in AwaitingStart and only stores its dependencies. Module and tool
        /// lists are filled later, in OnInitializeAsync.
        /// </summary>
        public AmmPhRedoxIonMaintenanceActivity(PRIRONOR.Lars3.Record.IRecordService recordService, IMethodExecutor methodExecutor, ICore core, INineFocusActivityHelper nineFocusActivityHelper, MaintenanceXmlHelper maintenanceXmlHelper, XmlHelper xmlHelper, IDeviceCommunication deviceCommunication, INineFocusBaseModuleManager nineFocusBaseModuleManager)
            : base(ChecklistActivityState.AwaitingStart, recordService)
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

        /// <summary>
        /// When the core is not connected, the activity completes at once and the executor handler
        /// is never attached. A standalone activity moves straight to Started, while inside a
        /// workflow the state is left to the base class.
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

            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;

            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// One loop fills ModuleList, _serialNumbers and _channels together, so one index addresses
        /// the same module in all three. For example, with two modules found, position 1 of each
        /// list describes the second module.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.AmmPhRedoxIon);
            if (_foundModules != null)
            {
                foreach (INineFocusModuleDefinition item in _foundModules)
                {
                    ModuleList.Add(NineFocusText.Channel + ": " + item.ModuleChannel + "    " + NineFocusText.SNR + ": " + item.ModuleSerialNumber);
                    _serialNumbers.Add(item.ModuleSerialNumber);
                    _channels.Add(item.ModuleChannel);
                }
            }

            // All selections start at the first entry. If a list is empty, ElementAt in
            // StartMaintenanceJob throws, and the catch there writes it to the console and ends
            // the running state.
            SelectedModuleIndex = 0;
            SelectedVoltMeterToolSnrIndex = 0;
            SelectedToolSnrNtc30kIndex = 0;
            SelectedToolSnrPt1000Index = 0;

            // Keeps files whose name contains the given text. The match is case-sensitive.
            CreateVoltMeterToolFileList(CommonBaseConstants.ConfigDataPath, "voltmeter");
            CreateToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");

            await base.OnInitializeAsync(cancellationToken);
        }
        
        /// <summary>
        /// Outside Started, only ReadyToFinish counts as unsaved. In Started, any remark text
        /// counts. With an empty remark, the result depends on whether any item has any checked
        /// option.
        /// </summary>
        public override bool HasUnsavedData
        {
            get
            {
                if (State != ChecklistActivityState.Started)
                {
                    return State == ChecklistActivityState.ReadyToFinish;
                }
                if (Remark.Length <= 0)
                {
                    return Checklist.Any((IChecklistItem item) => Enumerable.Any<IChecklistItemOption>(item.Options, (IChecklistItemOption option) => option.IsChecked));
                }
                return true;
            }
        }

        /// <summary>
        /// Detaches the handler that OnActivatedAsync attached, so that executor events no longer
        /// write into this checklist.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        /// <summary>
        /// A cancelled method only clears the running flag. The item keeps the NotAvailable result
        /// that DoNineFocusJob set. A finished or errored method sets Passed only when the executor
        /// result is Passed, and anything else becomes Failed. The result goes to the item named by
        /// actTestString. Result XML is stored under the executor's TestType only when present, so
        /// a null leaves any earlier entry for that test in place.
        /// </summary>
        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName =="MethodExecutorState")
            {
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }

                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState ||
                    MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    _nineFocusActivityHelper.SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, actTestString, Checklist);
                    if (MethodExecutor.ResultXml != null)
                        _methodResultDictionary[MethodExecutor.TestType] = MethodExecutor.ResultXml;
                    TestIsRunning = false;
                }
            }
        }

        /// <summary>
        /// Items A to C use the mandatory key and are the same three that AreAllMandatoryTestsDone
        /// checks by text. The stirrer item D is optional.
        /// </summary>
        protected override void OnReset()
        {
            const string mandatoryKey = "NineFocus:Mandatory";
            _items = new ChecklistItem[]
                     {
                         new ChecklistItem("A)", NineFocusText.PhMv, mandatoryKey, CreateOptions()),
                         new ChecklistItem("B)", NineFocusText.Ntc30k, mandatoryKey, CreateOptions()),
                         new ChecklistItem("C)", NineFocusText.Pt1000, mandatoryKey, CreateOptions()),
                         new ChecklistItem("D)", NineFocusText.StirrerTest, "NineFocus:Optional", CreateOptions())
                     };

            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        /// <summary>
        /// The file list is replaced, but the labels are appended to the existing label list. Each
        /// label is the text up to the first underscore in the whole path, reduced to a file name.
        /// For example, "C:\cfg\12345_voltmeter.xml" yields "DVM SNR: 12345". A matching path with
        /// no underscore makes Substring throw.
        /// </summary>
        private void CreateVoltMeterToolFileList(string path, string containsString)
        {
            VoltMeterToolFileList = Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (var file in VoltMeterToolFileList)
            {
                VoltMeterToolFilesSnrList.Add("DVM SNR: " + Path.GetFileName(file.Substring(0, file.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        /// <summary>
        /// Builds the meter tool list the same way as the voltmeter list, using the "Meter SNR: "
        /// prefix. For example, "C:\cfg\777_calibkit_meter.xml" yields "Meter SNR: 777".
        /// </summary>
        private void CreateToolFileList(string path, string containsString)
        {
            ToolFileMeterList = Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (var file in ToolFileMeterList)
            {
                ToolFilesMeterSnrList.Add("Meter SNR: " + Path.GetFileName(file.Substring(0, file.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        /// <summary>
        /// Passes the module list, the serial numbers and the selected index, so the helper can
        /// identify which module the record belongs to.
        /// </summary>
        protected override void CreateRecord()
        {
            string recordname = GetRecordName();
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules, _serialNumbers, SelectedModuleIndex, Remark, recordname);
        }

        /// <summary>
        /// Virtual so that a derived activity can use its own record title.
        /// </summary>
        protected virtual string GetRecordName()
        {
            return NineFocusText.MaintenanceTitle + " " + NineFocusText.AmmPhRedoxIonTestTitle;
        }

        /// <summary>
        /// Every job writes the same temp file import.xml and pushes it to the device's Stp file
        /// system under that name. That is why one job's file must be pushed before the next job is
        /// prepared. The awaited DoNineFocusJob returns once the executor call returns, and the
        /// checklist result arrives separately through the PropertyChanged handler.
        /// </summary>
        public async Task StartMaintenanceJob(NineFocusTest index)
        {
            try
            {
                TestIsRunning = true;

                switch (index)
                {
                    case NineFocusTest.StirrerTest:
                        // The stirrer test uses no tool, so null is recorded, and only the
                        // module's channel is patched into the template.
                        _usedCertificationToolData[NineFocusTest.StirrerTest] = null;
                        var xDocument = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.StirrerTest);
                        _xmlHelper.ChangeXmlValue(ref xDocument, "param", "channel_id", _channels[SelectedModuleIndex].ToString());
                        xDocument.Save(CommonBaseConstants.StdTempPath + @"\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Stp,
                            "import.xml", CommonBaseConstants.StdTempPath + @"\import.xml");
                        await DoNineFocusJob(NineFocusTest.StirrerTest, NineFocusText.StirrerTest);
                        break;
                    case NineFocusTest.AmmPhRedoxIonMvMaintenance:
                        NeedsDeviceGuiAttention = true;
                        // The voltmeter tool's article_id becomes the job's model parameter and
                        // its serial_id becomes the LarsDvm serial. The module's serial becomes
                        // the LarsModule serial.
                        var xmlDocumentTool = _xmlHelper.GetToolXml(VoltMeterToolFileList.ElementAt(SelectedVoltMeterToolSnrIndex));//get voltmeter snr
                        _usedCertificationToolData[NineFocusTest.AmmPhRedoxIonMvMaintenance] = xmlDocumentTool;
                        var xmlDocumentpH = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.AmmPhRedoxIonMvMaintenance);
                        _xmlHelper.ChangeXmlValue(ref xmlDocumentpH, "param", "model", _xmlHelper.ReadXmlParam(xmlDocumentTool, "article_id"));
                        _xmlHelper.ChangeSnrValue(ref xmlDocumentpH, "LarsDvm", _xmlHelper.ReadXmlParam(xmlDocumentTool, "serial_id"));
                        _xmlHelper.ChangeSnrValue(ref xmlDocumentpH, "LarsModule", _serialNumbers.ElementAt(SelectedModuleIndex));
                        xmlDocumentpH.Save(CommonBaseConstants.StdTempPath + @"\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Stp,
                            "import.xml", CommonBaseConstants.StdTempPath + @"\import.xml");
                        await DoNineFocusJob(NineFocusTest.AmmPhRedoxIonMvMaintenance, NineFocusText.PhMv);
                        break;
                    case NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance:
                        NeedsDeviceGuiAttention = true;
                        // The selected meter tool's calibration values are copied into the job.
                        // The certified resistor value is then copied for each of five named test
                        // points, from 0 to 100 °C in steps of 25. The label text must match
                        // between the tool file and the job template.
                        var xmlDocumentMeterTool_Ntc30k = _xmlHelper.GetToolXml(ToolFileMeterList.ElementAt(SelectedToolSnrNtc30kIndex));//get meter snr
                        _usedCertificationToolData[NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance] = xmlDocumentMeterTool_Ntc30k;
                        var xmlDocumentNtc30k = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance);
                        _xmlHelper.ChangeXmlValue(ref xmlDocumentNtc30k, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(xmlDocumentMeterTool_Ntc30k, ref xmlDocumentNtc30k);
                        string testpoint = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref xmlDocumentNtc30k, testpoint, _xmlHelper.GetCertResistorValueFromToolFile(xmlDocumentMeterTool_Ntc30k, testpoint));
                        testpoint = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref xmlDocumentNtc30k, testpoint, _xmlHelper.GetCertResistorValueFromToolFile(xmlDocumentMeterTool_Ntc30k, testpoint));
                        testpoint = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref xmlDocumentNtc30k, testpoint, _xmlHelper.GetCertResistorValueFromToolFile(xmlDocumentMeterTool_Ntc30k, testpoint));
                        testpoint = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref xmlDocumentNtc30k, testpoint, _xmlHelper.GetCertResistorValueFromToolFile(xmlDocumentMeterTool_Ntc30k, testpoint));
                        testpoint = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref xmlDocumentNtc30k, testpoint, _xmlHelper.GetCertResistorValueFromToolFile(xmlDocumentMeterTool_Ntc30k, testpoint));
                        xmlDocumentNtc30k.Save(CommonBaseConstants.StdTempPath + @"\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Stp,
                            "import.xml", CommonBaseConstants.StdTempPath + @"\import.xml");
                        await DoNineFocusJob(NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance, NineFocusText.Ntc30k);
                        break;
                    case NineFocusTest.AmmPhRedoxIonPhPt1000Maintenance:
                        NeedsDeviceGuiAttention = true;
                        // Same steps as the NTC 30 kΩ job, using the Pt1000 index and the Pt1000
                        // test-point labels.
                        var xmlDocumentMeterTool_Pt1000 = _xmlHelper.GetToolXml(ToolFileMeterList.ElementAt(SelectedToolSnrPt1000Index));//get meter snr
                        _usedCertificationToolData[NineFocusTest.AmmPhRedoxIonPhPt1000Maintenance] = xmlDocumentMeterTool_Pt1000;
                        var xmlDocumentPt1000 = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.AmmPhRedoxIonPhPt1000Maintenance);
                        _xmlHelper.ChangeXmlValue(ref xmlDocumentPt1000, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(xmlDocumentMeterTool_Pt1000, ref xmlDocumentPt1000);
                        testpoint = "Pt1000, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref xmlDocumentPt1000, testpoint, _xmlHelper.GetCertResistorValueFromToolFile(xmlDocumentMeterTool_Pt1000, testpoint));
                        testpoint = "Pt1000, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref xmlDocumentPt1000, testpoint, _xmlHelper.GetCertResistorValueFromToolFile(xmlDocumentMeterTool_Pt1000, testpoint));
                        testpoint = "Pt1000, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref xmlDocumentPt1000, testpoint, _xmlHelper.GetCertResistorValueFromToolFile(xmlDocumentMeterTool_Pt1000, testpoint));
                        testpoint = "Pt1000, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref xmlDocumentPt1000, testpoint, _xmlHelper.GetCertResistorValueFromToolFile(xmlDocumentMeterTool_Pt1000, testpoint));
                        testpoint = "Pt1000, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref xmlDocumentPt1000, testpoint, _xmlHelper.GetCertResistorValueFromToolFile(xmlDocumentMeterTool_Pt1000, testpoint));
                        xmlDocumentPt1000.Save(CommonBaseConstants.StdTempPath + @"\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Stp,
                            "import.xml", CommonBaseConstants.StdTempPath + @"\import.xml");
                        await DoNineFocusJob(NineFocusTest.AmmPhRedoxIonPhPt1000Maintenance, NineFocusText.Pt1000);
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure while preparing or pushing the file ends here and fails the job's item.
                Console.WriteLine(e);
                // Maps the job back to its checklist text. Any value other than the first three
                // maps to Pt1000.
                var failedTest = index == NineFocusTest.StirrerTest ? NineFocusText.StirrerTest
                    : index == NineFocusTest.AmmPhRedoxIonMvMaintenance ? NineFocusText.PhMv
                    : index == NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance ? NineFocusText.Ntc30k : NineFocusText.Pt1000;
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed, failedTest, Checklist);
                TestIsRunning = false;
            }
        }

        /// <summary>
        /// Outside a workflow this always returns true. Inside one, each of the three mandatory
        /// items must have left NotAvailable, so a Failed item counts as done. The optional stirrer
        /// item is not checked.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            return !IsPartOfAWorkflow || (_nineFocusActivityHelper.GetResult(NineFocusText.PhMv, Checklist) != ExecutorResult.NotAvailable && 
                _nineFocusActivityHelper.GetResult(NineFocusText.Ntc30k, Checklist) != ExecutorResult.NotAvailable && _nineFocusActivityHelper.GetResult(NineFocusText.Pt1000, Checklist) != ExecutorResult.NotAvailable);
        }

        /// <summary>
        /// Resets the item to NotAvailable before running, so a rerun does not keep showing the old
        /// result while the method runs. The method runs on the thread pool and is awaited. The
        /// running flag is cleared by the executor event handler, not here.
        /// </summary>
        private async Task DoNineFocusJob(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }

        /// <summary>
        /// Captures the current tool selections for a workflow, with the channel left undefined.
        /// All "only selected available" flags are set to false.
        /// </summary>
        public object GetWorkflowConfiguration()
        {
            return new NineFocusActivityConfiguration(Name)
            {
                ModulChannel = NineFocusActivityConfiguration.UNDEFINED, isOnlySelectedChannelAvailable = false,
                SelectedVoltMeterToolSnrIndex = SelectedVoltMeterToolSnrIndex, isOnlySelectedVoltMeterToolSnrIndexAvailable = false,
                SelectedToolSnrNtc30kIndex = SelectedToolSnrNtc30kIndex, isOnlySelectedToolSnrNtc30kIndexAvailable = false,
                SelectedToolSnrPt1000Index = SelectedToolSnrPt1000Index, isOnlySelectedToolSnrPt1000IndexAvailable = false
            };
        }

        /// <summary>
        /// The channel helper runs first and may rewrite the channel, label and serial lists and
        /// the selected module index by ref, even when the object turns out not to be a
        /// NineFocusActivityConfiguration. A tool index is applied only when it is defined and
        /// below the list count. For example, with 3 meter files a configured index of 3 is ignored
        /// and the previous selection stays.
        /// </summary>
        public override bool SetConfiguration(object nineFocusActivityConf)
        {
            var ChannelOk = NineFocusWorkflowHelper.SetChannelConfiguration(nineFocusActivityConf,
                ref _channels, ref moduleList, ref _serialNumbers, ref _selectedModuleIndex);
            RaisePropertyChanged("SetConfiguration");
            var conf = nineFocusActivityConf as NineFocusActivityConfiguration;

            if (!ChannelOk || conf == null)
            {
                return false;
            }

            if (conf.SelectedVoltMeterToolSnrIndex != NineFocusActivityConfiguration.UNDEFINED && VoltMeterToolFilesSnrList.Count > conf.SelectedVoltMeterToolSnrIndex)
            {
                SelectedVoltMeterToolSnrIndex = conf.SelectedVoltMeterToolSnrIndex;
            }

            if (conf.SelectedToolSnrNtc30kIndex != NineFocusActivityConfiguration.UNDEFINED && ToolFileMeterList.Count > conf.SelectedToolSnrNtc30kIndex)
            {
                SelectedToolSnrNtc30kIndex = conf.SelectedToolSnrNtc30kIndex;
            }
            if (conf.SelectedToolSnrPt1000Index != NineFocusActivityConfiguration.UNDEFINED && ToolFileMeterList.Count > conf.SelectedToolSnrPt1000Index)
            {
                SelectedToolSnrPt1000Index = conf.SelectedToolSnrPt1000Index;
            }

            return true;
        }

        /// <summary>
        /// Carries only the name and an undefined channel. It does not include the tool selections
        /// that GetWorkflowConfiguration adds.
        /// </summary>
        public override object GetConfiguration()
        {
            return new NineFocusActivityConfiguration(Name) { ModulChannel = NineFocusActivityConfiguration.UNDEFINED };
        }

        /// <summary>
        /// Writes the module type, the selected module's serial number and channel, each test's
        /// latest result XML and the tool data used. The serial and channel come from the lists at
        /// SelectedModuleIndex, so those lists must be non-empty at that point.
        /// </summary>
        protected override void AddMoreActivityResultData(ref BinSection BinEntry)
        {
            NineFocusActivityReportHelper.AddModulTypeToBinEntry(ModuleType.AmmPhRedoxIon, ref BinEntry);
            NineFocusActivityReportHelper.AddSerialNoToBinEntry(_serialNumbers[SelectedModuleIndex], ref BinEntry);
            NineFocusActivityReportHelper.AddChannelToBinEntry(_channels[SelectedModuleIndex].ToString(), ref BinEntry);
            NineFocusActivityReportHelper.AddMethodResultsToBinEntry(this, ref BinEntry, _methodResultDictionary);
            NineFocusActivityReportHelper.AddMethodResultToolDataToBinEntry(this, ref BinEntry, _usedCertificationToolData);
        }
    }
}
