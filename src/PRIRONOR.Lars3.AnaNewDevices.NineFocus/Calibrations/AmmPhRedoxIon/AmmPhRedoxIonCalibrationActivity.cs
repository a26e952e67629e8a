/*
 * Runs a three-step checklist calibration (pH/mV, NTC 30k and Pt1000) on one connected
 * AmmPhRedoxIon module. Activation requires a connected core, creates empty result slots and
 * subscribes to the method executor's property changes. Initialization lists the connected modules
 * and scans the config folder for voltmeter and meter tool files. StartAdjustmentJob builds a
 * calibration XML from the chosen tool file and module serial, saves it as a temporary import.xml,
 * pushes it to the device and runs the executor. The executor's state changes then set the
 * checklist result and store its result XML under the current job, and OpenResultFile turns the
 * stored XML into a spreadsheet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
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
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Calibrations.AmmPhRedoxIon
{
    public class AmmPhRedoxIonCalibrationActivity : ChecklistActivity
    {
        // ReSharper disable once InconsistentNaming
        private INineFocusActivityHelper _nineFocusActivityHelper;

        //Contains all possibilities and their respecting cases
        private ChecklistItem[] _items;

        //Provides basic checklist functionality
        private readonly ICore _core;

        //responsible for handling the process of executing a method
        public IMethodExecutor MethodExecutor;

        /// <summary>
        /// Produces the template XML for a given calibration test, which StartAdjustmentJob then
        /// fills in.
        /// </summary>
        private CalibrationXmlHelper _calibrationXmlHelper;

        /// <summary>
        /// Backing field for TestIsRunning; write through the property so property-change
        /// notification is raised.
        /// </summary>
        private bool testIsRunning;

        private readonly IDeviceCommunication _deviceCommunication;

        private XmlHelper _xmlHelper;

        private ExcelHelper _excelHelper;

        /// <summary>
        /// Test whose result XML the executor handler stores. StartAdjustmentJob sets it at its
        /// start, so starting a second job before the first finishes makes the first result go
        /// under the second key.
        /// </summary>
        private NineFocusTest _actJob;

        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;

        /// <summary>
        /// Stays null when the module manager is null or returns null. It is indexed by
        /// SelectedModuleIndex in step with ModuleList and _serialNumbers.
        /// </summary>
        private List<INineFocusModuleDefinition> _foundModules;

        /// <summary>
        /// Indexes into ToolFileMeterList; the NTC and Pt1000 jobs each keep their own choice of
        /// meter tool file.
        /// </summary>
        private int _selectedToolSnrNtc30kIndex;
        private int _selectedToolSnrPt1000Index;

        /// <summary>
        /// Shared position into _foundModules, _serialNumbers and ModuleList; no setter checks its
        /// range.
        /// </summary>
        private int _selectedModuleIndex;
        private int _selectedVoltMeterToolSnrIndex;

        /// <summary>
        /// Checklist item text of the job now running. DoNineFocusAdjustment sets it and the
        /// executor handler reads it to know which item to mark.
        /// </summary>
        private string actTestString = "";

        public override string Name => NineFocusText.AmmPhRedoxIonCalibrationTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public bool NeedsDeviceGuiAttention { get; set; }
        /// <summary>
        /// Display strings, one per entry of VoltMeterToolFileList and in the same order, so a
        /// selected index fits both lists.
        /// </summary>
        public List<string> VoltMeterToolFilesSnrList { get; set; } = new List<string>();
        private List<String> VoltMeterToolFileList = new List<string>();

        /// <summary>
        /// True only when both folder scans found at least one matching file.
        /// </summary>
        public bool HasAllToolFiles => VoltMeterToolFileList.Count > 0 && ToolFileMeterList.Count > 0;

        /// <summary>
        /// Offers every value of the AsFoundAsLeftMode enum, in declaration order.
        /// </summary>
        private IList<NineFocusConstants.AsFoundAsLeftMode> _asFoundAsLeftSelectionList = Enum.GetValues(typeof(NineFocusConstants.AsFoundAsLeftMode)).Cast<NineFocusConstants.AsFoundAsLeftMode>().ToList();

        public IList<NineFocusConstants.AsFoundAsLeftMode> AsFoundAsLeftSelectionList
        {
            get => _asFoundAsLeftSelectionList;
            set
            {
                _asFoundAsLeftSelectionList = value;
                RaisePropertyChanged(nameof(AsFoundAsLeftSelectionList));
            }
        }

        public bool TestIsRunning
        {
            get => testIsRunning;
            set
            {
                testIsRunning = value;
                RaisePropertyChanged("TestIsRunning");
            }
        }

        public List<string> ToolFilesMeterSnrList { get; set; } = new List<string>();
        private List<String> ToolFileMeterList = new List<string>();
        /// <summary>
        /// One entry per test. OnActivatedAsync seeds the keys, and each finished or failed run
        /// replaces its test's document.
        /// </summary>
        private readonly Dictionary<NineFocusTest, XDocument> ResultXDocuments = new Dictionary<NineFocusTest, XDocument>();

        /// <summary>
        /// Module serial numbers in the same order as ModuleList, used to stamp the module serial
        /// into each calibration XML.
        /// </summary>
        private List<string> _serialNumbers = new List<string>();

        private ObservableCollection<string> moduleList = new ObservableCollection<string>();


        public ObservableCollection<string> ModuleList
        {
            get => moduleList;
            set
            {
                moduleList = value;
                RaisePropertyChanged(nameof(ModuleList));
            }
        }

        public int SelectedToolSnrNtc30kIndex
        {
            get => _selectedToolSnrNtc30kIndex;
            set
            {
                // Outside AwaitingStart, picking a meter tool is refused when no meter tool file
                // was found.
                if (State != ChecklistActivityState.AwaitingStart && ToolFileMeterList.Count < 1)
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);

                _selectedToolSnrNtc30kIndex = value;
                RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            }
        }

        public int SelectedToolSnrPt1000Index
        {
            get => _selectedToolSnrPt1000Index;
            set
            {
                if (State != ChecklistActivityState.AwaitingStart && ToolFileMeterList.Count < 1)
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);

                _selectedToolSnrPt1000Index = value;
                RaisePropertyChanged(nameof(SelectedToolSnrPt1000Index));
            }
        }

        public int SelectedModuleIndex
        {
            get => _selectedModuleIndex;
            set
            {
                _selectedModuleIndex = value;
                RaisePropertyChanged(nameof(SelectedModuleIndex));
            }
        }

        public int SelectedVoltMeterToolSnrIndex
        {
            get => _selectedVoltMeterToolSnrIndex;
            set
            {
                // Same guard as for the meter tools, checked against the voltmeter file list.
                if (State != ChecklistActivityState.AwaitingStart && VoltMeterToolFileList.Count < 1)
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);

                _selectedVoltMeterToolSnrIndex = value;
                RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            }
        }


        private NineFocusConstants.AsFoundAsLeftMode _selectedAsFoundAsLeftMode;

        public NineFocusConstants.AsFoundAsLeftMode SelectedAsFoundAsLeftMode
        {
            get => _selectedAsFoundAsLeftMode;
            set
            {
                _selectedAsFoundAsLeftMode = value;
                RaisePropertyChanged(nameof(SelectedAsFoundAsLeftMode));
            }
        }

        /// <summary>
        /// Returns a new array on every call, so each checklist item gets its own option objects
        /// and checking one item does not affect the others.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    Name = "NineFocus:Performed",
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption
                {
                    Name = "NineFocus:Cancelled",
                    RelatedResult = ExecutorResult.Canceled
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
        /// Only stores the dependencies. Work that needs the device happens in OnActivatedAsync and
        /// OnInitializeAsync, and the base starts in AwaitingStart.
        /// </summary>
        public AmmPhRedoxIonCalibrationActivity(
            IRecordService recordService,
            IMethodExecutor methodExecutor,
            ICore core, 
            INineFocusActivityHelper nineFocusActivityHelper,
            CalibrationXmlHelper calibrationXmlHelper, 
            XmlHelper xmlHelper,
            ExcelHelper excelHelper,
            IDeviceCommunication deviceCommunication,
            INineFocusBaseModuleManager nineFocusBaseModuleManager)
			: base(ChecklistActivityState.AwaitingStart, recordService)
        {
            _nineFocusActivityHelper = nineFocusActivityHelper;
            MethodExecutor = methodExecutor;
            _calibrationXmlHelper = calibrationXmlHelper;
            _xmlHelper = xmlHelper;
            _deviceCommunication = deviceCommunication;
            _nineFocusBaseModuleManager = nineFocusBaseModuleManager;
            _core = core;
            _excelHelper = excelHelper;
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Without a connected core the activity completes at once and skips all setup,
            // including the executor subscription.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            // A standalone activity starts directly; inside a workflow the state is not changed
            // here.
            if (!IsPartOfAWorkflow)
                State = ChecklistActivityState.Started;

            // Null placeholders give each test a key before any run. The handler can then assign
            // by indexer, and the spreadsheet sees all three tests even when some were not run.
            // Add throws on a key that is already present, so these lines expect one activation
            // per instance.
            ResultXDocuments.Add(NineFocusTest.AmmPhRedoxIonPhMvCalibration, null);
            ResultXDocuments.Add(NineFocusTest.AmmPhRedoxIonNtc30kCalibration, null);
            ResultXDocuments.Add(NineFocusTest.AmmPhRedoxIonPt1000Calibration, null);

            // Results arrive only through this subscription; OnCancelAsync removes it again.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;
            
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The null-conditional call leaves _foundModules null when no module manager was
            // injected, and the loop below is then skipped.
            _foundModules = _nineFocusBaseModuleManager
                ?.GetListOfModuleTypeConnected(ModuleType.AmmPhRedoxIon);

            if (_foundModules != null)
            {
                foreach (var moduleDefinition in _foundModules)
                {
                    // The label joins localized channel and serial captions, and its position
                    // matches the serial added to _serialNumbers just below.
                    ModuleList.Add(
                        NineFocusText.Channel + @": " + moduleDefinition.ModuleChannel + @"    " +
                        NineFocusText.SNR + @": " +
                        moduleDefinition.ModuleSerialNumber);
                    _serialNumbers.Add(moduleDefinition.ModuleSerialNumber);
                }
            }

            // Resets every selection to the first entry before the lists are filled.
            SelectedModuleIndex = 0;
            SelectedVoltMeterToolSnrIndex = 0;
            SelectedToolSnrNtc30kIndex = 0;
            SelectedToolSnrPt1000Index = 0;

            SelectedAsFoundAsLeftMode = NineFocusConstants.AsFoundAsLeftMode.AsFound;

            // Matches on the file name only, so any file in the config folder whose name contains
            // these words is taken as a tool file.
            CreateVoltMeterToolFileList(CommonBaseConstants.ConfigDataPath, "voltmeter");
            CreateToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is (Started and (remark or any checked
        /// option)) or ReadyToFinish. The N/A option starts checked, so in Started the option test
        /// is true as soon as items exist.
        /// </summary>
        public override bool HasUnsavedData => State == ChecklistActivityState.Started &&
                                               (Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked))) || State == ChecklistActivityState.ReadyToFinish;
        protected override async Task OnCancelAsync()
        {
            // Detaches the handler so a cancelled activity no longer reacts to executor state
            // changes.
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;

            await base.OnCancelAsync();
        }

        protected override void OnDeactivate()
        {
            // Stops any method the executor is still running when the activity is left.
            MethodExecutor.Cancel();

            base.OnDeactivate();
        }

        public async Task OpenResultFile()
        {
            // Builds the spreadsheet from all three result slots, where tests not run stay null,
            // plus the selected module's software version and mode. Process.Start then opens the
            // returned file with its associated program. It needs _foundModules filled and a valid
            // SelectedModuleIndex.
            System.Diagnostics.Process.Start(_excelHelper.CreateAmmPhRedoxIonExcel(ResultXDocuments, _foundModules[SelectedModuleIndex].SoftwareVersion, SelectedAsFoundAsLeftMode).FullName);
            // Only makes the method awaitable; all the work above runs synchronously.
            await Task.FromResult(0);
        }

        private void MethodExecutorOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only executor state changes matter here; other property notifications are ignored.
            if (e.PropertyName == "MethodExecutorState")
            {
                if (MethodExecutor.MethodExecutorState ==
                    MethodExecutorState.MethodCancelledState)
                {
                    // A cancelled run marks the current item as cancelled and stores no result
                    // XML.
                    _nineFocusActivityHelper.SetResult(ExecutorResult.Canceled, actTestString, Checklist);
                    TestIsRunning = false;
                }

                // Finished and error states both store the executor's result XML and clear the
                // running flag. After an error the item keeps the N/A result set by
                // DoNineFocusAdjustment.
                if (MethodExecutor.MethodExecutorState ==
                        MethodExecutorState.MethodFinishedState ||
                    MethodExecutor.MethodExecutorState ==
                        MethodExecutorState.ExecuteMethodErrorState)
                {
                    // An execution error leaves the step not performed.
                    if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState)
                    {
                        _nineFocusActivityHelper.SetResult(ExecutorResult.Passed, actTestString, Checklist);
                    }
                    // Overwrites any earlier result of the same test, so only the latest run
                    // reaches the spreadsheet.
                    ResultXDocuments[_actJob] = MethodExecutor.ResultXml;
                    TestIsRunning = false;
                }
            }
        }

        protected override void OnReset()
        {
            // Every item shares this text and gets its own fresh option set from CreateOptions.
            const string mandatory = "NineFocus:Mandatory";

            _items = new[]
                {

            new ChecklistItem("A)", NineFocusText.PhMv, mandatory, CreateOptions()),
            new ChecklistItem("B)", NineFocusText.Ntc30k, mandatory, CreateOptions()),
            new ChecklistItem("C)", NineFocusText.Pt1000, mandatory, CreateOptions())
                };

            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        private void CreateVoltMeterToolFileList(string path, string containsString)
        {
            // Directory.GetFiles lists only the top level of the folder, and the filter checks the
            // file name, not the full path.
            VoltMeterToolFileList =
                Directory.GetFiles(path).Where(file => System.IO.Path.GetFileName(file).Contains(containsString)).ToList();

            foreach (var s in VoltMeterToolFileList)
            {
                // The serial is found by cutting the full path at its first underscore and keeping
                // the last segment, so C:\cfg\1234_voltmeter.xml gives DVM SNR: 1234. Each file
                // path therefore needs an underscore, with none in the folders before the serial.
                VoltMeterToolFilesSnrList.Add("DVM SNR: " + System.IO.Path.GetFileName(s.Substring(0,
                    s.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        private void CreateToolFileList(string path, string containsString)
        {
            // Same scan as for voltmeters, keeping files whose name contains the given text, here
            // calibkit_meter.
            ToolFileMeterList =
                Directory.GetFiles(path).Where(file => System.IO.Path.GetFileName(file).Contains(containsString)).ToList();

            foreach (var s in ToolFileMeterList)
            {
                // Same serial extraction as the voltmeter list, giving "Meter SNR: " followed by
                // the part of the file name before the first underscore.
                ToolFilesMeterSnrList.Add("Meter SNR: " + System.IO.Path.GetFileName(s.Substring(0,
                    s.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        protected override void CreateRecord()
        {
            // The record name joins the general calibration title with this module's test title.
            var serviceName = 
                NineFocusText.CalibrationTitle + " " +
                NineFocusText.AmmPhRedoxIonTestTitle;

            // Passes the module list, the serials and the selected index, so the record describes
            // the module the jobs ran on.
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules,
                _serialNumbers,
                SelectedModuleIndex, Remark, serviceName);
        }

        public async Task StartAdjustmentJob(NineFocusTest index)
        {
            try
            {
                // Set before the XML is prepared so the UI sees the job at once; the catch block
                // below clears it if any step throws.
                TestIsRunning = true;

                _actJob = index;

                switch (index)
                {
                    case NineFocusTest.AmmPhRedoxIonPhMvCalibration:
                        NeedsDeviceGuiAttention = true;

                        // ElementAt throws when the selected index is outside the file list; the
                        // catch below handles that.
                        var voltMeterCalibrationTool =
                            _xmlHelper.GetToolXml(VoltMeterToolFileList.ElementAt(SelectedVoltMeterToolSnrIndex));

                        // Keeps the chosen voltmeter tool for the spreadsheet that OpenResultFile
                        // creates later.
                        _excelHelper.SelectedDvm = voltMeterCalibrationTool;

                            var phMvXml = _calibrationXmlHelper.CreateCalibrationXml(NineFocusTest.AmmPhRedoxIonPhMvCalibration);

                        // The template's model parameter takes the tool's article_id, and the two
                        // serial entries below take the voltmeter's serial_id and the module
                        // serial.
                        _xmlHelper.ChangeXmlValue(ref phMvXml, "param", "model",
                            _xmlHelper.ReadXmlParam(voltMeterCalibrationTool, "article_id"));

                        _xmlHelper.ChangeSnrValue(ref phMvXml, "LarsDvm",
                            _xmlHelper.ReadXmlParam(voltMeterCalibrationTool, "serial_id"));

                        _xmlHelper.ChangeSnrValue(ref phMvXml, "LarsModule", _serialNumbers.ElementAt(SelectedModuleIndex));
                        // All three jobs write the same temporary file name, so each run replaces
                        // the previous import.xml before it is pushed.
                        phMvXml.Save(CommonBaseConstants.StdTempPath+@"\import.xml");

                        // Uses the base activity's cancellation token, so cancelling the activity
                        // can stop the upload.
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token,
                            ServiceInterface.DeviceFileSystem.UTILITY_FILE_SYSTEM, "import.xml", CommonBaseConstants.StdTempPath+@"\import.xml");

                        // Returns only once the executor run has ended; the result itself reaches
                        // the checklist through the property-changed handler.
                        await DoNineFocusAdjustment(NineFocusTest.AmmPhRedoxIonPhMvCalibration, NineFocusText.PhMv);

                        break;

                    case NineFocusTest.AmmPhRedoxIonNtc30kCalibration:
                        NeedsDeviceGuiAttention = true;

                        // The NTC job uses its own meter selection index, separate from the Pt1000
                        // job.
                        var meterToolNtc30k = _xmlHelper.GetToolXml(ToolFileMeterList.ElementAt(SelectedToolSnrNtc30kIndex));

                        var ntc30KCalibrationXml = _calibrationXmlHelper.CreateCalibrationXml(NineFocusTest.AmmPhRedoxIonNtc30kCalibration);

                        _xmlHelper.ChangeXmlValue(ref ntc30KCalibrationXml, "param", "snr",
                            _serialNumbers.ElementAt(SelectedModuleIndex));

                        // Copies the meter tool's calibration values into the XML before the
                        // per-point resistor values are filled.
                        _xmlHelper.ChangeAllCalibMeterValues(meterToolNtc30k, ref ntc30KCalibrationXml);

                        string resistorPoint;

                        // Five points, 0 to 100 °C in 25 °C steps. Each label is used both to find
                        // the certified value in the tool file and to find the point in the XML,
                        // so the label must match in both files.
                        resistorPoint = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntc30KCalibrationXml, resistorPoint,
                            _xmlHelper.GetCertResistorValueFromToolFile(
                                meterToolNtc30k,
                                resistorPoint));

                        resistorPoint = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntc30KCalibrationXml, resistorPoint,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolNtc30k,
                                resistorPoint));

                        resistorPoint = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntc30KCalibrationXml, resistorPoint,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolNtc30k,
                                resistorPoint));

                        resistorPoint = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntc30KCalibrationXml, resistorPoint,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolNtc30k,
                                resistorPoint));

                        resistorPoint = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntc30KCalibrationXml, resistorPoint,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolNtc30k,
                                resistorPoint));

                        ntc30KCalibrationXml.Save(CommonBaseConstants.StdTempPath + @"\import.xml");

                        await _deviceCommunication.PushFile(CancellationTokenSource.Token,
                            ServiceInterface.DeviceFileSystem.UTILITY_FILE_SYSTEM, "import.xml", CommonBaseConstants.StdTempPath + @"\import.xml");

                        await DoNineFocusAdjustment(NineFocusTest.AmmPhRedoxIonNtc30kCalibration, NineFocusText.Ntc30k);

                        break;

                    case NineFocusTest.AmmPhRedoxIonPt1000Calibration:
                        NeedsDeviceGuiAttention = true;

                        // Same sequence as the NTC job, but with the Pt1000 meter selection.
                        var meterToolPt = _xmlHelper.GetToolXml(ToolFileMeterList.ElementAt(SelectedToolSnrPt1000Index));

                        var pt1000CalibrationXml = _calibrationXmlHelper.CreateCalibrationXml(NineFocusTest.AmmPhRedoxIonPt1000Calibration);

                        _xmlHelper.ChangeXmlValue(ref pt1000CalibrationXml, "param", "snr",
                            _serialNumbers.ElementAt(SelectedModuleIndex));

                        _xmlHelper.ChangeAllCalibMeterValues(meterToolPt, ref pt1000CalibrationXml);

                        string ptResistorPoint;

                        // Same five temperature points as the NTC job, with Pt1000 labels that
                        // must match both the tool file and the calibration XML.
                        ptResistorPoint = "Pt1000, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref pt1000CalibrationXml, ptResistorPoint,
                            _xmlHelper.GetCertResistorValueFromToolFile(
                                meterToolPt,
                                ptResistorPoint));

                        ptResistorPoint = "Pt1000, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref pt1000CalibrationXml, ptResistorPoint,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolPt,
                                ptResistorPoint));

                        ptResistorPoint = "Pt1000, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref pt1000CalibrationXml, ptResistorPoint,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolPt,
                                ptResistorPoint));

                        ptResistorPoint = "Pt1000, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref pt1000CalibrationXml, ptResistorPoint,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolPt,
                                ptResistorPoint));

                        ptResistorPoint = "Pt1000, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref pt1000CalibrationXml, ptResistorPoint,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolPt,
                                ptResistorPoint));

                        pt1000CalibrationXml.Save(CommonBaseConstants.StdTempPath + @"\import.xml");

                        await _deviceCommunication.PushFile(CancellationTokenSource.Token,
                            ServiceInterface.DeviceFileSystem.UTILITY_FILE_SYSTEM, "import.xml", CommonBaseConstants.StdTempPath + @"\import.xml");

                        await DoNineFocusAdjustment(NineFocusTest.AmmPhRedoxIonPt1000Calibration, NineFocusText.Pt1000);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Errors are only written to the console; the running flag is cleared and the
                // checklist item keeps whatever result it had.
                Console.WriteLine(e);
                TestIsRunning = false;
            }
        }

        /// <summary>
        /// True only when all three items are Passed; cancelled or not-available results count as
        /// not done.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            return _nineFocusActivityHelper.GetResult(NineFocusText.PhMv, Checklist) ==
                   ExecutorResult.Passed &&
                   _nineFocusActivityHelper.GetResult(NineFocusText.Ntc30k, Checklist) ==
                   ExecutorResult.Passed &&
                   _nineFocusActivityHelper.GetResult(NineFocusText.Pt1000, Checklist) ==
                   ExecutorResult.Passed;
        }

        /// <summary>
        /// First resets the item to not available, so a run that fails or errors does not keep an
        /// earlier pass. It then awaits the executor on a thread-pool task; the result is set later
        /// by the property-changed handler.
        /// </summary>
        private async Task DoNineFocusAdjustment(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            
            actTestString = textIdentifier;

            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);

            await Task.Run ( async () =>
            {
                // The job's method runs with the activity's cancellation token, so OnDeactivate
                // and a cancelled activity can both stop it.
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }
    }
}
