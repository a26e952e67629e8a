/*
 * Runs a checklist-driven calibration of one connected AmmCond module through three device method
 * runs: conductivity, internal NTC 30k and external NTC 30k. Initialization lists the connected
 * modules and the tool files found in the config data folder, and the user picks one of each.
 * StartJob builds a calibration XML from a template, the module serial and the certified values in
 * the chosen tool file, saves it as import.xml, pushes it to the device and starts the method.
 * Finish, error and cancel states come back through MethodExecutor.PropertyChanged, which marks
 * the checklist step and keeps the result XML per test. OpenResultFile turns those stored XMLs
 * into an Excel file and opens it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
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
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Calibrations.AmmCond
{
    public class AmmCondCalibrationActivity : ChecklistActivity
    {
        private INineFocusActivityHelper _nineFocusActivityHelper;
        private ChecklistItem[] _items;
        private readonly ICore _core;
        public IMethodExecutor MethodExecutor;
        private CalibrationXmlHelper _calibrationXmlHelper;
        private bool testIsRunning;
        private readonly IDeviceCommunication _deviceCommunication;
        /// <summary>
        /// Filled in the same order as ModuleList, so SelectedModuleIndex picks the serial of the
        /// module shown at that position.
        /// </summary>
        private List<string> _serialNumbers = new List<string>();
        private ObservableCollection<string> moduleList = new ObservableCollection<string>();
        private XmlHelper _xmlHelper;
        /// <summary>
        /// One entry per test, null until a run of that test reaches the finished or error state;
        /// OpenResultFile passes all three entries to the Excel helper.
        /// </summary>
        private readonly Dictionary<NineFocusTest, XDocument> ResultXDocuments = new Dictionary<NineFocusTest, XDocument>();
        /// <summary>
        /// Test started last; the state handler uses it to decide which ResultXDocuments entry
        /// receives the executor's result XML.
        /// </summary>
        private NineFocusTest _actJob;
        private ExcelHelper _excelHelper;
        /// <summary>
        /// Stays null when no module manager was injected, and then ModuleList and _serialNumbers
        /// stay empty.
        /// </summary>
        private List<INineFocusModuleDefinition> _foundModules;
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        private int _selectedModuleIndex;

        private int _selectedMeterToolSnrIndex;
        private int _selectedMeterTool2SnrIndex;
        private int _selectedIsfetToolSnrIndex;

        private NineFocusConstants.AsFoundAsLeftMode _selectedAsFoundAsLeftMode;
        public override string Name => NineFocusText.AmmCondCalibrationTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public bool NeedsDeviceGuiAttention { get; set; }
        /// <summary>
        /// Both meter selections draw from MeterToolFileList, so one meter file is enough to make
        /// this true.
        /// </summary>
        public bool HasAllToolFiles => (IsfetToolFileList.Count > 0 && MeterToolFileList.Count > 0);
        private IList<NineFocusConstants.AsFoundAsLeftMode> _asFoundAsLeftSelectionList = Enum.GetValues(typeof(NineFocusConstants.AsFoundAsLeftMode)).Cast<NineFocusConstants.AsFoundAsLeftMode>().ToList();

        /// <summary>
        /// Entries are built in the same order as MeterToolFileList, so a combo-box index here
        /// selects the file at the same index there.
        /// </summary>
        public List<string> MeterToolFilesSnrList { get; set; } = new List<string>();
        private List<string> MeterToolFileList = new List<string>();

        public List<string> IsfetToolFilesSnrList { get; set; } = new List<string>();
        private List<string> IsfetToolFileList = new List<string>();
        
        public IList<NineFocusConstants.AsFoundAsLeftMode> AsFoundAsLeftSelectionList
        {
            get => _asFoundAsLeftSelectionList;
            set 
            {
                _asFoundAsLeftSelectionList = value;
                RaisePropertyChanged(nameof(AsFoundAsLeftSelectionList));
            }
        }
        /// <summary>
        /// The base starts in AwaitingStart, the one state in which the tool index setters accept a
        /// value without checking the tool file lists.
        /// </summary>
        public AmmCondCalibrationActivity(IRecordService recordService, IMethodExecutor methodExecutor, ICore core, INineFocusActivityHelper nineFocusActivityHelper,  CalibrationXmlHelper calibrationXmlHelper, XmlHelper xmlHelper, ExcelHelper excelHelper, IDeviceCommunication deviceCommunication, INineFocusBaseModuleManager nineFocusBaseModuleManager) : base(ChecklistActivityState.AwaitingStart, recordService)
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

        /// <summary>
        /// When the core is not connected the activity completes at once and never subscribes to
        /// the executor or fills ResultXDocuments.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Check if NineFocus is connected
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }
    
            // If not part of Workflow, the Activity State must be changed to Complete, so that later it can be dismissed as usual
            if (IsPartOfAWorkflow == false)
            {
                State = ChecklistActivityState.Started;
            }

            // Data structure that holds all the results XMLs of the three method runs (is used for excel generation)
            ResultXDocuments.Add(NineFocusTest.AmmCondConductivityCalibration, null);
            ResultXDocuments.Add(NineFocusTest.AmmCondInternalNtc30kCalibration, null);
            ResultXDocuments.Add(NineFocusTest.AmmCondExternalNtc30kCalibration, null);

            // Subscribe to PropertyChanged for waiting for the jobs to finish 
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;

            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// Builds the module list and the tool file lists that the selection properties and
        /// StartJob index into.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Find all modules which fulfill the Module Type (e.g. only the AmmCond Module)
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.AmmCond);
            if (_foundModules != null)
            {
                foreach (var module in _foundModules)
                {
                    // Display text only; the serial used for the device XML comes from
                    // _serialNumbers at the same index.
                    ModuleList.Add($"{NineFocusText.Channel}: {module.ModuleChannel}    {NineFocusText.SNR}: {module.ModuleSerialNumber}");
                    _serialNumbers.Add(module.ModuleSerialNumber);
                }
            }
            // ComboBox Selection and List filling
            SelectedModuleIndex = 0;
            SelectedMeterToolSnrIndex = 0;
            SelectedIsfetToolSnrIndex = 0;
            SelectedAsFoundAsLeftMode = NineFocusConstants.AsFoundAsLeftMode.AsFound;
            // Files whose name contains this text feed both meter selections, the internal and the
            // external NTC step.
            CreateMeterToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");
            CreateIsfetToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_cond_ISFET");
            // Keep this last - otherwise Record (for Workflow etc.) has no correct data values to work with
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// True while Started if a remark was typed or any checklist option is checked, and always
        /// true in ReadyToFinish.
        /// </summary>
        public override bool HasUnsavedData
            => State == ChecklistActivityState.Started
               && (Remark.Length > 0
                   || Checklist.Any(item => item.Options.Any(option => option.IsChecked)))
            || State == ChecklistActivityState.ReadyToFinish;

        protected override async Task OnCancelAsync()
        {
            // Unsubscribe for the job waiting when the activity is closed
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        protected override void OnDeactivate()
        {
            // Stops any method still running on the device when the activity is left.
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }

        /// <summary>
        /// Needs _foundModules to hold SelectedModuleIndex, since the selected module's software
        /// version goes into the workbook; tests not yet run reach the Excel helper as null
        /// entries.
        /// </summary>
        public async Task OpenResultFile()
        {
            // Create Excel - path is returned - and open it via Process
            Process.Start(_excelHelper.CreateAmmCondExcel(ResultXDocuments, _foundModules[SelectedModuleIndex].SoftwareVersion, SelectedAsFoundAsLeftMode).FullName);
            await Task.FromResult(0);
        }

        /// <summary>
        /// Checklist text of the step being run; set by DoNineFocusJob and used by the state
        /// handler to find the item to mark.
        /// </summary>
        private string actTestString = "";


        #region Accessor

        public bool TestIsRunning
        {
            get => testIsRunning;
            set
            {
                testIsRunning = value;
                RaisePropertyChanged(nameof(TestIsRunning));
            }
        }

        public ObservableCollection<string> ModuleList
        {
            get => moduleList;
            set
            {
                moduleList = value;
                RaisePropertyChanged(nameof(ModuleList));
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

        /// <summary>
        /// The value is not range-checked here; an index past the end of MeterToolFileList fails
        /// later in ElementAt inside StartJob, where the catch block clears TestIsRunning.
        /// </summary>
        public int SelectedMeterToolSnrIndex
        {
            get => _selectedMeterToolSnrIndex;
            set
            {
                // Outside AwaitingStart, choosing a meter tool when no meter tool file was found
                // throws instead of storing the index.
                if (State != ChecklistActivityState.AwaitingStart && MeterToolFileList.Count <1)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }
                _selectedMeterToolSnrIndex = value;
                RaisePropertyChanged(nameof(SelectedMeterToolSnrIndex));
            }
        }

        public int SelectedMeterTool2SnrIndex
        {
            get => _selectedMeterTool2SnrIndex;
            set
            {
                if (State != ChecklistActivityState.AwaitingStart && MeterToolFileList.Count < 1)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }
                _selectedMeterTool2SnrIndex = value;
                RaisePropertyChanged(nameof(SelectedMeterTool2SnrIndex));
            }
        }

        /// <summary>
        /// Used only by the conductivity step, which reads its certified resistor values from the
        /// ISFET tool file.
        /// </summary>
        public int SelectedIsfetToolSnrIndex
        {
            get => _selectedIsfetToolSnrIndex;
            set
            {
                if (State != ChecklistActivityState.AwaitingStart && IsfetToolFileList.Count < 1)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }
                _selectedIsfetToolSnrIndex = value;
                RaisePropertyChanged(nameof(SelectedIsfetToolSnrIndex));
            }
        }

        public NineFocusConstants.AsFoundAsLeftMode SelectedAsFoundAsLeftMode
        {
            get => _selectedAsFoundAsLeftMode;
            set
            {
                _selectedAsFoundAsLeftMode = value;
                RaisePropertyChanged(nameof(SelectedAsFoundAsLeftMode));
            }
        }

        #endregion
        /// <summary>
        /// The helper gets the full module list, the serials and the selected index, so the record
        /// names the module that was calibrated.
        /// </summary>
        protected override void CreateRecord()
        {
            // Combination of Two Language-Strings which are defined with Parameters -> used for the representation in Record
            var recTitle = NineFocusText.CalibrationTitle + " " + NineFocusText.AmmCondCalibrationTitle;
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules, _serialNumbers, SelectedModuleIndex, Remark, recTitle);
        }

        /// <summary>
        /// Only MethodExecutorState changes are handled; every other property change from the
        /// executor is ignored.
        /// </summary>
        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MethodExecutor.MethodExecutorState))
            {
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    // Marks the step named by actTestString as Canceled, so
                    // AreAllMandatoryTestsDone stays false until it is run again and passes.
                    _nineFocusActivityHelper.SetResult(ExecutorResult.Canceled, actTestString, Checklist);
                    TestIsRunning = false;
                }

                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState ||
                    MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    // Only a normal finish is recorded as Performed; after an execution error the
                    // step stays not performed, and the executor's ResultXml is still stored.
                    if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState)
                    {
                        _nineFocusActivityHelper.SetResult(ExecutorResult.Passed, actTestString, Checklist);
                    }
                    TestIsRunning = false;
                    // A later run of the same test replaces the earlier XML, so the Excel file
                    // always reflects the latest run of each test.
                    ResultXDocuments[_actJob] = MethodExecutor.ResultXml;
                }
            }
        }

        /// <summary>
        /// Worked example: the path C:\cfg\1234_calibkit_meter.xml matches; the text before the
        /// first underscore of the full path is C:\cfg\1234, Path.GetFileName reduces it to 1234,
        /// and the list shows "Meter SNR: 1234".
        /// </summary>
        private void CreateMeterToolFileList(string path, string containsString)
        {
            // Directory.GetFiles throws when the folder does not exist; string.Contains compares
            // ordinally, so the match is case-sensitive.
            MeterToolFileList = Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (var file in MeterToolFileList)
            {
                MeterToolFilesSnrList.Add($@"Meter SNR: " + Path.GetFileName(file.Substring(0, file.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        /// <summary>
        /// Same naming rule as CreateMeterToolFileList, applied to ISFET tool files with the "ISFET
        /// SNR: " prefix.
        /// </summary>
        private void CreateIsfetToolFileList(string path, string containsString)
        {
            IsfetToolFileList = Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (var file in IsfetToolFileList)
            {
                IsfetToolFilesSnrList.Add($@"ISFET SNR: " + Path.GetFileName(file.Substring(0, file.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        /// <summary>
        /// The three item texts are the identifiers that SetResult and GetResult look up, so they
        /// must match the texts passed to DoNineFocusJob and AreAllMandatoryTestsDone.
        /// </summary>
        protected override void OnReset()
        {
            var defaultOptions = "NineFocus:Mandatory";
            _items = new[]
            {
                new ChecklistItem("A)", NineFocusText.Conductivity, defaultOptions, CreateOptions()),
                new ChecklistItem("B)", NineFocusText.InclNtc30k, defaultOptions, CreateOptions()),
                new ChecklistItem("C)", NineFocusText.ExternalNtc30k, defaultOptions, CreateOptions())
            };
            base.OnReset();
        }

        /// <summary>
        /// Each call returns new option objects, so items do not share checked state; Balance:NA
        /// starts checked, which maps a step that was never run to NotAvailable.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption {Name = "NineFocus:Performed", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "NineFocus:Cancelled", RelatedResult = ExecutorResult.Canceled},
                new ChecklistItemOption {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable, IsChecked = true}
            };
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        /// <summary>
        /// Every case follows the same order: load the tool XML and template, write the module
        /// serial, copy the tool values and certified resistor values, save import.xml, push it,
        /// then start the method.
        /// </summary>
        public async Task StartJob(NineFocusTest index)
        {
            try
            {
                TestIsRunning = true;
                _actJob = index;
                switch (_actJob)
                {
                    case NineFocusTest.AmmCondConductivityCalibration:
                        NeedsDeviceGuiAttention = true;
                        var calibConXml = _calibrationXmlHelper.CreateCalibrationXml(NineFocusTest.AmmCondConductivityCalibration);
                        // The conductivity step uses the selected ISFET tool file, not a meter
                        // file.
                        var toolXml = _xmlHelper.GetToolXml(IsfetToolFileList.ElementAt(SelectedIsfetToolSnrIndex));
                        // Writes the selected module's serial into the template's param snr entry
                        // so the device method targets that module.
                        _xmlHelper.ChangeXmlValue(ref calibConXml, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibIsfetValues(toolXml, ref calibConXml);
                        var value1 = "Conductivity 10 Ω";
                        _xmlHelper.ChangeResistorCertValues(ref calibConXml, value1, _xmlHelper.GetCertResistorValueFromToolFile(toolXml, value1));
                        var value2 = "Conductivity 150 Ω";
                        _xmlHelper.ChangeResistorCertValues(ref calibConXml, value2, _xmlHelper.GetCertResistorValueFromToolFile(toolXml, value2));
                        var value3 = "Conductivity 1.5 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref calibConXml, value3, _xmlHelper.GetCertResistorValueFromToolFile(toolXml, value3));
                        // The condition is false only for an empty string; it is also true for
                        // null, because null?.Length gives null and null != 0 is true. When true,
                        // the value found under the comma label replaces the one written for
                        // value3.
                        if (_xmlHelper.GetCertResistorValueFromToolFile(toolXml, "Conductivity 1,5 kΩ")?.Length != 0)
                        {
                            _xmlHelper.ChangeResistorCertValues(ref calibConXml, value3, _xmlHelper.GetCertResistorValueFromToolFile(toolXml, "Conductivity 1,5 kΩ"));
                        }

                        var value4 = "Conductivity 15 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref calibConXml, value4, _xmlHelper.GetCertResistorValueFromToolFile(toolXml, value4));
                        var value5 = "Conductivity 150 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref calibConXml, value5, _xmlHelper.GetCertResistorValueFromToolFile(toolXml, value5));
                        var value6 = "Conductivity 1 MΩ";
                        _xmlHelper.ChangeResistorCertValues(ref calibConXml, value6, _xmlHelper.GetCertResistorValueFromToolFile(toolXml, value6));

                        // The file name is fixed, so each job overwrites the previous local
                        // import.xml and the copy in the device temp folder.
                        calibConXml.Save(CommonBaseConstants.StdTempPath + @"\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token,
                            DeviceFileSystem.Temp, "import.xml",
                            CommonBaseConstants.StdTempPath + @"\import.xml");

                        // Returns once the executor's task completes; results are recorded by
                        // MethodExecutorOnPropertyChanged, not here.
                        await DoNineFocusJob(NineFocusTest.AmmCondConductivityCalibration, NineFocusText.Conductivity);
                        break;

                    case NineFocusTest.AmmCondInternalNtc30kCalibration:
                        NeedsDeviceGuiAttention = true;
                        // The internal NTC step reads the first meter selection; the external step
                        // below reads SelectedMeterTool2SnrIndex from the same file list.
                        var toolXml1 = _xmlHelper.GetToolXml(MeterToolFileList.ElementAt(SelectedMeterToolSnrIndex));
                        var calibMeterXml = _calibrationXmlHelper.CreateCalibrationXml(NineFocusTest.AmmCondInternalNtc30kCalibration);
                        _xmlHelper.ChangeXmlValue(ref calibMeterXml, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(toolXml1, ref calibMeterXml);
                        var value21 = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref calibMeterXml, value21, _xmlHelper.GetCertResistorValueFromToolFile(toolXml1, value21));
                        var value22 = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref calibMeterXml, value22, _xmlHelper.GetCertResistorValueFromToolFile(toolXml1, value22));
                        var value23 = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref calibMeterXml, value23, _xmlHelper.GetCertResistorValueFromToolFile(toolXml1, value23));
                        var value24 = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref calibMeterXml, value24, _xmlHelper.GetCertResistorValueFromToolFile(toolXml1, value24));
                        var value25 = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref calibMeterXml, value25, _xmlHelper.GetCertResistorValueFromToolFile(toolXml1, value25));

                        calibMeterXml.Save(CommonBaseConstants.StdTempPath + @"\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token,
                            DeviceFileSystem.Temp, "import.xml",
                            CommonBaseConstants.StdTempPath + @"\import.xml");

                        await DoNineFocusJob(NineFocusTest.AmmCondInternalNtc30kCalibration, NineFocusText.InclNtc30k);
                        break;

                    case NineFocusTest.AmmCondExternalNtc30kCalibration:
                        NeedsDeviceGuiAttention = true;

                        var toolXml2 = _xmlHelper.GetToolXml(MeterToolFileList.ElementAt(SelectedMeterTool2SnrIndex));
                        var calibMeterXml2 = _calibrationXmlHelper.CreateCalibrationXml(NineFocusTest.AmmCondExternalNtc30kCalibration);
                        _xmlHelper.ChangeXmlValue(ref calibMeterXml2, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(toolXml2, ref calibMeterXml2);
                        var value211 = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref calibMeterXml2, value211, _xmlHelper.GetCertResistorValueFromToolFile(toolXml2, value211));
                        var value212 = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref calibMeterXml2, value212, _xmlHelper.GetCertResistorValueFromToolFile(toolXml2, value212));
                        var value213 = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref calibMeterXml2, value213, _xmlHelper.GetCertResistorValueFromToolFile(toolXml2, value213));
                        var value214 = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref calibMeterXml2, value214, _xmlHelper.GetCertResistorValueFromToolFile(toolXml2, value214));
                        var value215 = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref calibMeterXml2, value215, _xmlHelper.GetCertResistorValueFromToolFile(toolXml2, value215));

                        calibMeterXml2.Save(CommonBaseConstants.StdTempPath + @"\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token,
                            DeviceFileSystem.Temp, "import.xml",
                            CommonBaseConstants.StdTempPath + @"\import.xml");

                        await DoNineFocusJob(NineFocusTest.AmmCondExternalNtc30kCalibration,
                            NineFocusText.ExternalNtc30k);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or pushing the XML ends here; TestIsRunning is
                // cleared and no checklist result is set for this step.
                Console.WriteLine(ex);
                TestIsRunning = false;
            }

        }

        /// <summary>
        /// True only when all three steps are Passed; a cancelled, failed or never-run step makes
        /// it false.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            return _nineFocusActivityHelper.GetResult(NineFocusText.Conductivity, Checklist) == ExecutorResult.Passed
                && _nineFocusActivityHelper.GetResult(NineFocusText.InclNtc30k, Checklist) == ExecutorResult.Passed
                && _nineFocusActivityHelper.GetResult(NineFocusText.ExternalNtc30k, Checklist) == ExecutorResult.Passed;
        }

        /// <summary>
        /// Resets the step to NotAvailable before running, so an earlier Passed result does not
        /// survive a rerun that later errors.
        /// </summary>
        private async Task DoNineFocusJob(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            // The executor call runs on a thread-pool task; the returned task completes when
            // ExecuteMethod's task does.
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }
    }
}
