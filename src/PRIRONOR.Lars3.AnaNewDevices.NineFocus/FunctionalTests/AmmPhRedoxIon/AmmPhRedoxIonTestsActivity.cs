/*
 * Runs checklist-driven functional tests on connected AmmPhRedoxIon modules. On initialization it
 * collects the connected modules into parallel display, serial-number and channel lists, and scans
 * the config data folder for voltmeter and calibration meter tool files. StartJob fills a test XML
 * template with the selected module's channel or serial number and with values read from the
 * chosen tool file. It saves the result as import.xml in the temp folder, pushes it to the device
 * and runs the method executor. Executor state-change events, subscribed on activation, write
 * Passed or Failed to the checklist item of the last started test, and exceptions in StartJob mark
 * that item Failed.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Record;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using System.IO;
using System.Collections.ObjectModel;

// ReSharper disable once CheckNamespace
namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.AmmPhRedoxIon
{
    public class AmmPhRedoxIonTestsActivity : ChecklistActivity
    {
        #region RequiredServices

        /// <summary>
        /// Writes results into checklist items, builds the checklist table and creates the module
        /// record.
        /// </summary>
        private readonly INineFocusActivityHelper _nineFocusActivityHelper;
        /// <summary>
        /// Rebuilt by OnReset: four items when standalone, only the stirrer item inside a workflow.
        /// </summary>
        private ChecklistItem[] _items;
        private readonly ICore _core;
        /// <summary>
        /// Subscribed to in OnActivatedAsync, unsubscribed in OnCancelAsync and cancelled in
        /// OnDeactivate.
        /// </summary>
        public IMethodExecutor MethodExecutor;
        /// <summary>
        /// Supplies the XML template for each NineFocusTest, which StartJob then fills in.
        /// </summary>
        private readonly FunctionTestsXmlHelper _functionTestsXmlHelper;
        private bool testIsRunning = false;
        private readonly IDeviceCommunication _deviceCommunication;
        private readonly INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        /// <summary>
        /// Loads tool files and edits values inside the test XML documents.
        /// </summary>
        private readonly XmlHelper _xmlHelper;
        /// <summary>
        /// Connected modules found at initialization, passed unchanged to CreateRecord; stays null
        /// if there is no module manager or it returns null.
        /// </summary>
        private List<INineFocusModuleDefinition> _foundModules;
        private int _selectedToolSnrNtc30kIndex;
        private int _selectedToolSnrPt1000Index;
        /// <summary>
        /// One index into ModuleList, _serialNumbers and _channels, which are filled in step.
        /// </summary>
        private int _selectedModuleIndex;
        private int _selectedVoltMeterToolSnrIndex;

        #endregion

        public override string Name => NineFocusText.AmmPhRedoxIonTestTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public bool NeedsDeviceGuiAttention { get; set; }

        /// <summary>
        /// True only when at least one voltmeter tool file and at least one calibration meter tool
        /// file were found.
        /// </summary>
        public bool HasAllToolFiles => ((VoltMeterToolFileList.Count > 0) && (ToolFileMeterList.Count > 0));

        public bool TestIsRunning
        {
            get
            {
                return testIsRunning;
            }
            set
            {
                // Notification is raised on every set, even when the value does not change.
                testIsRunning = value;
                RaisePropertyChanged(nameof(TestIsRunning));
            }
        }

        public ObservableCollection<string> ModuleList
        {
            get
            {
                return moduleList;
            }
            set
            {
                moduleList = value;
                RaisePropertyChanged(nameof(ModuleList));
            }
        }


        public int SelectedToolSnrNtc30kIndex
        {
            get { return _selectedToolSnrNtc30kIndex; }
            set
            {
                // Throws only when all three conditions hold: the activity has left AwaitingStart,
                // no calibration meter tool file is known, and it runs standalone. The value is
                // not range-checked; an index past the list end fails later at ElementAt in
                // StartJob and is reported as Failed.
                if (State != ChecklistActivityState.AwaitingStart
                    && ToolFileMeterList.Count < 1
                    && IsPartOfAWorkflow == false)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }

                _selectedToolSnrNtc30kIndex = value;
                RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            }
        }

        public int SelectedToolSnrPt1000Index
        {
            get { return _selectedToolSnrPt1000Index; }
            set
            {
                // Same guard as the NTC 30k index, checked against the same meter tool file list.
                if (State != ChecklistActivityState.AwaitingStart
                    && ToolFileMeterList.Count < 1
                    && IsPartOfAWorkflow == false)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }

                _selectedToolSnrPt1000Index = value;
                RaisePropertyChanged(nameof(SelectedToolSnrPt1000Index));
            }
        }

        public int SelectedModuleIndex
        {
            get { return _selectedModuleIndex; }
            set
            {
                // Not range-checked; an index with no module makes the channel or serial lookup in
                // StartJob throw, which is caught and reported as Failed.
                _selectedModuleIndex = value;
                RaisePropertyChanged(nameof(SelectedModuleIndex));
            }
        }

        public int SelectedVoltMeterToolSnrIndex
        {
            get { return _selectedVoltMeterToolSnrIndex; }
            set
            {
                // Same guard, checked against the voltmeter tool file list that the mV test reads
                // from.
                if (State != ChecklistActivityState.AwaitingStart
                    && VoltMeterToolFileList.Count < 1
                    && IsPartOfAWorkflow == false)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }

                _selectedVoltMeterToolSnrIndex = value;
                RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            }
        }

        /// <summary>
        /// Returns new option objects on each call, so every checklist item and each read of
        /// ChecklistOptions gets its own instances; NA starts checked.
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

        protected override void OnDeactivate()
        {
            // Stops any running method before the base deactivation.
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }
        /// <summary>
        /// Checklist text of the most recently started test; the executor state handler writes its
        /// result to this item.
        /// </summary>
        private string actTestString = "";
        /// <summary>
        /// Display strings in the same order as VoltMeterToolFileList, so a selected display index
        /// also picks the matching file path.
        /// </summary>
        public List<string> VoltMeterToolFilesSnrList { get; set; } = new List<string>();
        /// <summary>
        /// Full paths of files whose names contain "voltmeter"; replaced on each scan.
        /// </summary>
        private List<string> VoltMeterToolFileList = new List<string>();
        /// <summary>
        /// Display strings in the same order as ToolFileMeterList, shared by the NTC 30k and Pt1000
        /// selections.
        /// </summary>
        public List<string> ToolFilesMeterSnrList { get; set; } = new List<string>();
        private List<string> ToolFileMeterList = new List<string>();
        private readonly List<int> _channels = new List<int>();
        private readonly List<string> _serialNumbers = new List<string>();
        private ObservableCollection<string> moduleList = new ObservableCollection<string>();


        /// <summary>
        /// Initializes a new instance of the <see cref="AmmPhRedoxIonTestsActivity"/> class.
        /// </summary>
        /// <param name="recordService">The record service.</param>
        public AmmPhRedoxIonTestsActivity(IRecordService recordService,
            IMethodExecutor methodExecutor,
            ICore core,
            INineFocusActivityHelper nineFocusActivityHelper,
            FunctionTestsXmlHelper functionTestsXmlHelper,
            XmlHelper xmlHelper,
            IDeviceCommunication deviceCommunication,
            INineFocusBaseModuleManager nineFocusBaseModuleManager)
            : base(ChecklistActivityState.AwaitingStart, recordService)
        {

            _nineFocusActivityHelper = nineFocusActivityHelper;
            MethodExecutor = methodExecutor;
            _functionTestsXmlHelper = functionTestsXmlHelper;
            _xmlHelper = xmlHelper;
            _deviceCommunication = deviceCommunication;
            _nineFocusBaseModuleManager = nineFocusBaseModuleManager;
            _core = core;
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Without a connected core the activity completes at once, without subscribing to the
            // executor or running the base activation.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            // Only a standalone activity sets itself to Started here.
            if (IsPartOfAWorkflow == false)
            {
                State = ChecklistActivityState.Started;
            }

            // From here on, executor state changes drive TestIsRunning and the checklist results.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // With no module manager, or a null result, the loop is skipped and all three module
            // lists stay empty.
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.AmmPhRedoxIon);
            if (_foundModules != null)
            {
                foreach (INineFocusModuleDefinition module in _foundModules)
                {
                    // A module on channel 2 appears as the Channel text, ": 2", four spaces, the
                    // SNR text, ": " and its serial. Entries are appended to the existing list.
                    ModuleList.Add(NineFocusText.Channel + ": " + module.ModuleChannel.ToString() + "    " + NineFocusText.SNR + ": " + module.ModuleSerialNumber);
                    _serialNumbers.Add(module.ModuleSerialNumber);
                    _channels.Add(module.ModuleChannel);
                }
            }
            
            // The tool file lists are scanned only below, so on a first initialization these
            // setters see empty lists and succeed only while the state is AwaitingStart or the
            // activity is part of a workflow.
            SelectedModuleIndex = 0;
            SelectedVoltMeterToolSnrIndex = 0;
            SelectedToolSnrNtc30kIndex = 0;
            SelectedToolSnrPt1000Index = 0;

            // Only the top level of the folder is scanned, and the name match is case-sensitive.
            CreateVoltMeterToolFileList(CommonBaseConstants.ConfigDataPath, "voltmeter");
            CreateToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");

            await base.OnInitializeAsync(cancellationToken);
        }

        public override bool HasUnsavedData
        {
            get
            {
                // Outside Started, only ReadyToFinish counts as unsaved; while Started, a remark
                // or any checked option does.
                if (State != ChecklistActivityState.Started)
                {
                    return State == ChecklistActivityState.ReadyToFinish;
                }

                return Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked));
            }
        }

        protected override async Task OnCancelAsync()
        {
            // Removes the handler added in OnActivatedAsync.
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only MethodExecutorState changes are handled; other property changes are ignored.
            if (e.PropertyName == nameof(IMethodExecutor.MethodExecutorState))
            {
                // Cancellation clears the running flag but writes no result.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState
                    || MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    // Any result other than Passed, including one reached through the error state,
                    // is recorded as Failed on the item named by actTestString.
                    _nineFocusActivityHelper.SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed,
                        actTestString, Checklist);
                    TestIsRunning = false;
                }
            }
        }

        protected override void OnReset()
        {
            const string actPoint = "NineFocus:Optional";
            // Inside a workflow only the stirrer check is listed. The item texts are the same
            // NineFocusText values that StartJob and GetTestText pass to SetResult.
            if (IsPartOfAWorkflow)
            {
                _items = new[]
                {
                    // -----------------Stirrer Test----------------------------
                    new ChecklistItem("A)", NineFocusText.StirrerTest, actPoint,
                        CreateOptions())
                };
            }
            else
            {
                _items = new[]
                {
                    // ----------------- pH mV Test----------------------------
                    new ChecklistItem("A)", NineFocusText.PhMv, actPoint,
                        CreateOptions()),
                    // ----------------- Ntc30k Test-----------------------------
                    new ChecklistItem("B)", NineFocusText.Ntc30k, actPoint,
                        CreateOptions()),
                    // ----------------- Pt1000 Test-----------------------------
                    new ChecklistItem("C)", NineFocusText.Pt1000, actPoint,
                        CreateOptions()),
                    // -----------------Stirrer Test----------------------------
                    new ChecklistItem("D)", NineFocusText.StirrerTest, actPoint,
                        CreateOptions()),
                }; 
            }
            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        /// <summary>
        /// Collects the full paths of files in path whose names contain containsString and adds one
        /// display entry per file. The serial shown is the full path up to its first underscore,
        /// cut to its last segment: C:\cfg\12345_voltmeter.xml gives "DVM SNR: 12345". A matching
        /// path with no underscore makes IndexOf return -1, and Substring throws.
        /// </summary>
        private void CreateVoltMeterToolFileList(string path, string containsString)
        {
            // The file list is replaced here, while the display list below is appended to.
            VoltMeterToolFileList = Directory.GetFiles(path)
                .Where(file => Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (var toolFile in VoltMeterToolFileList)
            {
                VoltMeterToolFilesSnrList.Add("DVM SNR: "
                                              + Path.GetFileName(toolFile.Substring(0, toolFile.IndexOf("_", StringComparison.Ordinal))));
            }
        }
        /// <summary>
        /// Same scan as the voltmeter list, for the calibration meter files used by the NTC 30k and
        /// Pt1000 tests.
        /// </summary>
        private void CreateToolFileList(string path, string containsString)
        {
            ToolFileMeterList = Directory.GetFiles(path)
                .Where(file => Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (var toolFile in ToolFileMeterList)
            {
                ToolFilesMeterSnrList.Add("Meter SNR: "
                                          + Path.GetFileName(toolFile.Substring(0, toolFile.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        protected override void CreateRecord()
        {
            // The record title joins the function-test text and the activity title; the module
            // list, serials and selected index identify the tested module.
            string actChecklistResultsText = NineFocusText.FunctionTest + " " + NineFocusText.AmmPhRedoxIonTestTitle;
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist,
            _foundModules, _serialNumbers, SelectedModuleIndex, Remark,
            actChecklistResultsText);
        }
        
        /// <summary>
        /// Each case builds its XML, saves it as import.xml in the temp folder, pushes it under the
        /// same name and then runs the test, so every case overwrites the same file. The pass or
        /// fail result arrives later through the executor state handler, or from the catch block
        /// below on any exception.
        /// </summary>
        public async Task StartJob(NineFocusTest index)
        {
            try
            {
                TestIsRunning = true;
                switch (index)
                {
                    case NineFocusTest.StirrerTest:
                    {
                        // Auto-property, so no change notification is raised.
                        NeedsDeviceGuiAttention = true;
                        // create XML
                        var actXmlStirrer = _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.StirrerTest);
                        // Channel 2, for example, becomes param channel_id "2" and reflection
                        // value "eChannelId_2".
                        _xmlHelper.ChangeXmlValue(ref actXmlStirrer, "param", "channel_id", _channels[SelectedModuleIndex].ToString());
                        _xmlHelper.ChangeReflectionValue(ref actXmlStirrer, "channel_id", "eChannelId_" + _channels[SelectedModuleIndex].ToString());
                        actXmlStirrer.Save(CommonBaseConstants.StdTempPath + @"\import.xml");

                        // Uses the activity's cancellation token; a cancelled or failed push
                        // throws and ends in the catch block.
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, ServiceInterface.DeviceFileSystem.FileTransfer, "import.xml",
                            CommonBaseConstants.StdTempPath + @"\import.xml");

                        // Execute Function Test
                        await DoNineFocusFunctionTest(NineFocusTest.StirrerTest, NineFocusText.StirrerTest);

                        break;
                    }
                    case NineFocusTest.AmmPhRedoxIonMvFunctionTest:
                    {
                        NeedsDeviceGuiAttention = true;

                        // The voltmeter tool file at the selected display index supplies
                        // article_id for the model param and serial_id for the LarsDvm serial.
                        var actToolFile = _xmlHelper.GetToolXml(VoltMeterToolFileList.ElementAt(SelectedVoltMeterToolSnrIndex));
                        var actXmlAmmMv = _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.AmmPhRedoxIonMvFunctionTest);

                        _xmlHelper.ChangeXmlValue(ref actXmlAmmMv, "param", "model", _xmlHelper.ReadXmlParam(actToolFile, "article_id"));
                        _xmlHelper.ChangeSnrValue(ref actXmlAmmMv, "LarsDvm", _xmlHelper.ReadXmlParam(actToolFile, "serial_id"));
                        // The LarsModule serial comes from the selected connected module.
                        _xmlHelper.ChangeSnrValue(ref actXmlAmmMv, "LarsModule", _serialNumbers.ElementAt(SelectedModuleIndex));

                        actXmlAmmMv.Save(CommonBaseConstants.StdTempPath + @"\import.xml");

                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, ServiceInterface.DeviceFileSystem.FileTransfer, "import.xml",
                            CommonBaseConstants.StdTempPath + @"\import.xml");

                        // Execute Function Test
                        await DoNineFocusFunctionTest(NineFocusTest.AmmPhRedoxIonMvFunctionTest, NineFocusText.PhMv);

                        break;
                    }
                    case NineFocusTest.AmmPhRedoxIonPhNtc30kFunctionTest:
                    {
                        NeedsDeviceGuiAttention = true;
                        
                        // Tool file chosen by the NTC 30k index; all its meter calibration values
                        // are copied into the template.
                        var actToolFile = _xmlHelper.GetToolXml(ToolFileMeterList.ElementAt(SelectedToolSnrNtc30kIndex));
                        var actXmlAmmPhNtc30k = _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.AmmPhRedoxIonPhNtc30kFunctionTest);

                        _xmlHelper.ChangeXmlValue(ref actXmlAmmPhNtc30k, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(actToolFile, ref actXmlAmmPhNtc30k);

                        // Each label is used both to read the certificate resistor value from the
                        // tool file and to find the entry to overwrite in the XML, so the label
                        // must match in both documents exactly.
                        string actString = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref actXmlAmmPhNtc30k, actString,
                            _xmlHelper.GetCertResistorValueFromToolFile(actToolFile, actString));
                        actString = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref actXmlAmmPhNtc30k, actString,
                            _xmlHelper.GetCertResistorValueFromToolFile(actToolFile, actString));
                        actString = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref actXmlAmmPhNtc30k, actString,
                            _xmlHelper.GetCertResistorValueFromToolFile(actToolFile, actString));
                        actString = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref actXmlAmmPhNtc30k, actString,
                            _xmlHelper.GetCertResistorValueFromToolFile(actToolFile, actString));
                        actString = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref actXmlAmmPhNtc30k, actString,
                            _xmlHelper.GetCertResistorValueFromToolFile(actToolFile, actString));

                        actXmlAmmPhNtc30k.Save(CommonBaseConstants.StdTempPath + @"\import.xml");

                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, ServiceInterface.DeviceFileSystem.FileTransfer, "import.xml",
                            CommonBaseConstants.StdTempPath + @"\import.xml");

                        // Execute Function Test
                        await DoNineFocusFunctionTest(NineFocusTest.AmmPhRedoxIonPhNtc30kFunctionTest, NineFocusText.Ntc30k);

                        break;
                    }
                    case NineFocusTest.AmmPhRedoxIonPhPt1000FunctionTest:
                    {
                        NeedsDeviceGuiAttention = true;

                        // Same flow as NTC 30k, but with the Pt1000 tool index and the Pt1000
                        // labels.
                        var actToolFile = _xmlHelper.GetToolXml(ToolFileMeterList.ElementAt(SelectedToolSnrPt1000Index));
                        var actXmlAmmPhPt1000 = _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.AmmPhRedoxIonPhPt1000FunctionTest);

                        _xmlHelper.ChangeXmlValue(ref actXmlAmmPhPt1000, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(actToolFile, ref actXmlAmmPhPt1000);

                        string actString = "Pt1000, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref actXmlAmmPhPt1000, actString, _xmlHelper.GetCertResistorValueFromToolFile(actToolFile, actString));
                        actString = "Pt1000, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref actXmlAmmPhPt1000, actString, _xmlHelper.GetCertResistorValueFromToolFile(actToolFile, actString));
                        actString = "Pt1000, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref actXmlAmmPhPt1000, actString, _xmlHelper.GetCertResistorValueFromToolFile(actToolFile, actString));
                        actString = "Pt1000, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref actXmlAmmPhPt1000, actString, _xmlHelper.GetCertResistorValueFromToolFile(actToolFile, actString));
                        actString = "Pt1000, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref actXmlAmmPhPt1000, actString, _xmlHelper.GetCertResistorValueFromToolFile(actToolFile, actString));

                        actXmlAmmPhPt1000.Save(CommonBaseConstants.StdTempPath + @"\import.xml");

                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, ServiceInterface.DeviceFileSystem.FileTransfer, "import.xml",
                            CommonBaseConstants.StdTempPath + @"\import.xml");

                        // Execute Function Test
                        await DoNineFocusFunctionTest(NineFocusTest.AmmPhRedoxIonPhPt1000FunctionTest, NineFocusText.Pt1000);

                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a missing file, an index out of range, a push failure or
                // a cancellation, ends the run and marks the matching item Failed.
                Console.WriteLine(e);
                TestIsRunning = false;
                string failedTestText = GetTestText(index);
                // A test without a mapped text yields an empty string, and then no result is
                // written.
                if (failedTestText.Length > 0)
                {
                    _nineFocusActivityHelper.SetResult(ExecutorResult.Failed, failedTestText, Checklist);
                }
            }
        }

        /// <summary>
        /// Maps each test to the item text that DoNineFocusFunctionTest uses, so the failure path
        /// and the executor path mark the same item.
        /// </summary>
        private static string GetTestText(NineFocusTest test)
        {
            switch (test)
            {
                case NineFocusTest.StirrerTest:
                    return NineFocusText.StirrerTest;
                case NineFocusTest.AmmPhRedoxIonMvFunctionTest:
                    return NineFocusText.PhMv;
                case NineFocusTest.AmmPhRedoxIonPhNtc30kFunctionTest:
                    return NineFocusText.Ntc30k;
                case NineFocusTest.AmmPhRedoxIonPhPt1000FunctionTest:
                    return NineFocusText.Pt1000;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns true unconditionally; no checklist state is read.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            // all tests done
            return true;
        }


        /// <summary>
        /// Marks the item NotAvailable, so it shows neither pass nor fail while running, then
        /// awaits the executor on a thread-pool task. Exceptions from ExecuteMethod propagate to
        /// the catch block in StartJob.
        /// </summary>
        private async Task DoNineFocusFunctionTest(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            // Stored for the state handler, which reads it when the executor reports completion.
            actTestString = textIdentifier;
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }
    }
}
