/*
 * Runs a two-step calibration checklist, pH/mV and NTC 30k, for connected modules of one module
 * type. On initialization it fills the module dropdown from the module manager and builds tool
 * file lists from the config data folder by matching file names against a substring.
 * StartAdjustmentJob builds an import XML from the selected tool file and module, saves it, pushes
 * it to the device and then runs the method executor on a background task. The executor's
 * state-change events set the checklist item's result and store the result XML for the test that
 * ran. OpenResultFile turns the stored result documents into an Excel report, and CreateRecord
 * writes the module record from the checklist.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Base;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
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

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Calibrations.SbDesPhRedox
{
    public class SbDesPhRedoxCalibrationActivity : ChecklistActivity
    {
        private INineFocusActivityHelper _nineFocusActivityHelper;
        private ChecklistItem[] _items;

        private readonly ICore _core;
        public IMethodExecutor MethodExecutor;
        private CalibrationXmlHelper _calibrationXmlHelper;

        /// <summary>
        /// Checklist item text of the step that DoNineFocusAdjustment last started; the executor
        /// event handler uses it to choose which item to mark.
        /// </summary>
        private string actTestString = "";

        private bool testIsRunning;
        private readonly IDeviceCommunication _deviceCommunication;
        private XmlHelper _xmlHelper;
        private ExcelHelper _excelHelper;
        /// <summary>
        /// Test whose result XML the event handler stores; it is set at the start of
        /// StartAdjustmentJob.
        /// </summary>
        private NineFocusTest _actJob;

        /// <summary>
        /// Display labels built in the same order as VoltMeterToolFileList, so
        /// SelectedVoltMeterToolSnrIndex selects the matching file in both.
        /// </summary>
        public List<string> VoltMeterToolFilesSnrList { get; set; } = new List<string>();
        private List<string> VoltMeterToolFileList = new List<string>();
        /// <summary>
        /// Display labels built in the same order as ToolFileMeterList, indexed by
        /// SelectedToolSnrNtc30kIndex.
        /// </summary>
        public List<string> ToolFilesMeterSnrList { get; set; } = new List<string>();
        private List<string> ToolFileMeterList = new List<string>();
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        private List<INineFocusModuleDefinition> _foundModules;
        /// <summary>
        /// One slot per test, null until a run of that test finishes or ends in error; the whole
        /// dictionary is passed to the Excel report.
        /// </summary>
        private readonly Dictionary<NineFocusTest, System.Xml.Linq.XDocument> ResultXDocuments = new Dictionary<NineFocusTest, XDocument>();
        /// <summary>
        /// Filled in the same order as ModuleList, so SelectedModuleIndex picks the serial number
        /// of the module shown in the dropdown.
        /// </summary>
        private List<string> _serialNumbers = new List<string>();
        private int _selectedToolSnrNtc30kIndex;
        private int _selectedModuleIndex;
        private int _selectedVoltMeterToolSnrIndex;
        /// <summary>
        /// Holds every value of the enum, in declaration order.
        /// </summary>
        private IList<NineFocusConstants.AsFoundAsLeftMode> _asFoundAsLeftSelectionList = Enum.GetValues(typeof(NineFocusConstants.AsFoundAsLeftMode)).Cast<NineFocusConstants.AsFoundAsLeftMode>().ToList();
        private NineFocusConstants.AsFoundAsLeftMode _selectedAsFoundAsLeftMode;

        public override string Name => NineFocusText.SbPhRedoxCalibrationTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Each read builds a new option array.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        /// <summary>
        /// Returns new option objects on every call, so each checklist item gets its own options
        /// and checking one item's option leaves the other item unchanged; Balance:NA starts
        /// checked.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption() {Name = "NineFocus:Performed", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption() {Name = "NineFocus:Cancelled", RelatedResult = ExecutorResult.Canceled},
                new ChecklistItemOption() {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable, IsChecked = true}
            };
        }

        public bool NeedsDeviceGuiAttention { get; set; }

        /// <summary>
        /// True only when at least one voltmeter file and at least one meter calibration kit file
        /// were found.
        /// </summary>
        public bool HasAllToolFiles => VoltMeterToolFileList.Count > 0 && ToolFileMeterList.Count > 0;

        protected override void OnDeactivate()
        {
            // Stops any method still running when the activity is deactivated.
            MethodExecutor.Cancel();

            base.OnDeactivate();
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

        public IList<NineFocusConstants.AsFoundAsLeftMode> AsFoundAsLeftSelectionList
        {
            get => _asFoundAsLeftSelectionList;
            set
            {
                _asFoundAsLeftSelectionList = value;
                RaisePropertyChanged("AsFoundAsLeftSelectionList");
            }
        }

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

        public int SelectedToolSnrNtc30kIndex
        {
            get => _selectedToolSnrNtc30kIndex;
            set
            {
                // While awaiting start, any index is accepted even with no tool files, so it can
                // be set to 0 before the lists are built. In any other state an empty list makes
                // every assignment throw, including 0.
                if (State != ChecklistActivityState.AwaitingStart && ToolFileMeterList.Count < 1)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }
                _selectedToolSnrNtc30kIndex = value;
                RaisePropertyChanged("SelectedToolSnrNtc30kIndex");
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

        public int SelectedVoltMeterToolSnrIndex
        {
            get => _selectedVoltMeterToolSnrIndex;
            set
            {
                // Same rule as the NTC 30k tool index, checked against the voltmeter file list.
                if (State != ChecklistActivityState.AwaitingStart && VoltMeterToolFileList.Count < 1)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }
                _selectedVoltMeterToolSnrIndex = value;
                RaisePropertyChanged("SelectedVoltMeterToolSnrIndex");
            }
        }

        public NineFocusConstants.AsFoundAsLeftMode SelectedAsFoundAsLeftMode
        {
            get => _selectedAsFoundAsLeftMode;
            set
            {
                _selectedAsFoundAsLeftMode = value;
                RaisePropertyChanged("SelectedAsFoundAsLeftMode");
            }
        }

        /// <summary>
        /// The activity starts in the AwaitingStart state.
        /// </summary>
        public SbDesPhRedoxCalibrationActivity(Record.IRecordService recordService, IMethodExecutor methodExecutor, ICore core, INineFocusActivityHelper nineFocusActivityHelper, CalibrationXmlHelper calibrationXmlHelper, XmlHelper xmlHelper, ExcelHelper excelHelper, IDeviceCommunication deviceCommunication, INineFocusBaseModuleManager nineFocusBaseModuleManager) : base(ChecklistActivityState.AwaitingStart, recordService)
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
            // With no connected core the activity completes at once: no result slots are
            // registered and no executor events are subscribed.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            // A standalone activity moves straight to Started; inside a workflow the state is left
            // as it is.
            if (!IsPartOfAWorkflow)
            {
                State = ChecklistActivityState.Started;
            }

            // Registers both tests with a null result, so the report receives an entry for each
            // test even if it has not run yet.
            ResultXDocuments.Add(NineFocusTest.SbDesPhRedoxPhMvCalibration, null);
            ResultXDocuments.Add(NineFocusTest.SbDesPhRedoxNtc30kCalibration, null);

            // Without this subscription no run result or checklist outcome is recorded; the
            // handler is removed again in OnCancelAsync.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;

            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // A null module manager leaves _foundModules null, so no modules are listed.
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.SbDesPhRedox);
            if (_foundModules != null)
            {
                foreach (var moduleDefinition in _foundModules)
                {
                    // Add list of modules to dropdown menu
                    ModuleList.Add(
                        NineFocusText.Channel + ": " + moduleDefinition.ModuleChannel.ToString() + "    " +
                        NineFocusText.SNR + ": " + moduleDefinition.ModuleSerialNumber);

                    // Added in the same loop as the dropdown entry, so the two lists stay
                    // index-aligned.
                    _serialNumbers.Add(moduleDefinition.ModuleSerialNumber);
                }
            }

            // The indices are set before the tool lists are built, which relies on the setters
            // accepting any index while awaiting start.
            SelectedModuleIndex = 0;            // start with first entry
            SelectedVoltMeterToolSnrIndex = 0;  // start with first entry
            SelectedToolSnrNtc30kIndex = 0;     // start with first entry

            SelectedAsFoundAsLeftMode = NineFocusConstants.AsFoundAsLeftMode.AsFound;       // AsFound/AsLeft selection

            // Create lists with all usable tools available in the system for the meter used instrument
            CreateVoltMeterToolFileList(CommonBaseConstants.ConfigDataPath, "voltmeter");
            CreateToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as (Started and (remark or any
        /// checked option)) or ReadyToFinish.
        /// </summary>
        public override bool HasUnsavedData =>
            // Save only if in reprocessing state and any remark is set or an option has been selected
            State == ChecklistActivityState.Started && (Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked))) ||
            // And always save if in saved state
            State == ChecklistActivityState.ReadyToFinish;


        protected override async Task OnCancelAsync()
        {
            // Detaches the executor handler that OnActivatedAsync attached, so later executor
            // state changes no longer touch this checklist.
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        /// <summary>
        /// Create and open report file
        /// </summary>
        public async Task OpenResultFile()
        {
            // create excel file
            FileInfo excelFile = _excelHelper.CreateSbDesRedoxExcel(ResultXDocuments, _foundModules[SelectedModuleIndex].SoftwareVersion, SelectedAsFoundAsLeftMode);
            Process.Start(excelFile.FullName);
            // Completes synchronously; the report is created and started before this line.
            await Task.FromResult(0);
        }

        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of the executor state matter; every other property change is ignored.
            if (e.PropertyName == "MethodExecutorState")
            {
                // A cancelled run marks the current step Canceled and keeps no result XML.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    // execution has been cancelled
                    _nineFocusActivityHelper.SetResult(ExecutorResult.Canceled, actTestString, Checklist);
                    TestIsRunning = false;
                }

                // Only a normal finish is recorded as Performed; a run that ends in the error state
                // leaves the step not performed, and its ResultXml is kept.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState ||
                    MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState)
                    {
                        _nineFocusActivityHelper.SetResult(ExecutorResult.Passed, actTestString, Checklist);
                    }
                    // Stores the result under the test being run, so a later run of the same test
                    // replaces the earlier document.
                    ResultXDocuments[_actJob] = MethodExecutor.ResultXml;
                    TestIsRunning = false;
                }
            }
        }

        protected override void OnReset()
        {
            const string mandatory = "NineFocus:Mandatory";

            // The items are rebuilt on every reset, so both steps return to their default
            // Balance:NA option. The item texts PhMv and Ntc30k are the keys that SetResult and
            // GetResult look up.
            _items = new[]
            {
                new ChecklistItem("A)", NineFocusText.PhMv, mandatory, CreateOptions()),
                new ChecklistItem("B)", NineFocusText.Ntc30k, mandatory, CreateOptions())
            };

            base.OnReset();
        }

        #region Create Record

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        private void CreateVoltMeterToolFileList(string path, string containsString)
        {
            // Takes every file in the folder whose file name contains the substring, in the order
            // returned by Directory.GetFiles.
            VoltMeterToolFileList = Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (var @file in VoltMeterToolFileList)
            {
                // The label is cut from the full path at its first underscore, then reduced to a
                // file name. For example, C:\cfg\12345_voltmeter.xml gives C:\cfg\12345, then
                // 12345, then "DVM SNR: 12345". A path with no underscore makes IndexOf return -1
                // and Substring throw.
                VoltMeterToolFilesSnrList.Add("DVM SNR: " + Path.GetFileName(@file.Substring(0, @file.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        private void CreateToolFileList(string path, string containsString)
        {
            ToolFileMeterList = Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (var @file in ToolFileMeterList)
            {
                // Same label rule as for voltmeter files, with the "Meter SNR: " prefix.
                ToolFilesMeterSnrList.Add("Meter SNR: " + Path.GetFileName(@file.Substring(0, @file.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        protected override void CreateRecord()
        {
            string headerText = NineFocusText.CalibrationTitle + " " + NineFocusText.SbPhRedoxCalibrationTitle;
            // The record is written for the module at SelectedModuleIndex, together with the
            // checklist results and the remark.
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules, _serialNumbers, SelectedModuleIndex, Remark, headerText);
        }
        #endregion

        public async Task StartAdjustmentJob(NineFocusTest index)
        {
            try
            {
                // Set before any preparation, and cleared again by the executor event handler or
                // by the catch block below.
                TestIsRunning = true;
                _actJob = index;

                switch (index)
                {
                    case NineFocusTest.SbDesPhRedoxPhMvCalibration:
                        {
                            NeedsDeviceGuiAttention = true;
                            // ElementAt throws when the index is past the end, for example with no
                            // voltmeter files; the catch block then marks the step Canceled and
                            // rethrows.
                            var dvmXDoc = _xmlHelper.GetToolXml(VoltMeterToolFileList.ElementAt(SelectedVoltMeterToolSnrIndex));
                            _excelHelper.SelectedDvm = dvmXDoc;
                            var xindoc = _calibrationXmlHelper.CreateCalibrationXml(NineFocusTest.SbDesPhRedoxPhMvCalibration);
                            
                            // Writes the voltmeter's article_id and serial_id and the selected
                            // module's serial number into the calibration XML before it is saved.
                            _xmlHelper.ChangeXmlValue(ref xindoc, "param", "model", _xmlHelper.ReadXmlParam(dvmXDoc, "article_id"));
                            _xmlHelper.ChangeSnrValue(ref xindoc, "LarsDvm", _xmlHelper.ReadXmlParam(dvmXDoc, "serial_id"));
                            _xmlHelper.ChangeSnrValue(ref xindoc, "LarsModule", _serialNumbers.ElementAt(SelectedModuleIndex));

                            // Both steps write the same import.xml, so each run overwrites the
                            // previous file. The executor starts only after the push has
                            // completed.
                            xindoc.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                            await _deviceCommunication.PushFile(CancellationTokenSource.Token, ServiceInterface.DeviceFileSystem.LocalTemporary, "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");

                            // Returns once the executor call returns; the pass or cancel outcome
                            // arrives through the state-change handler.
                            await DoNineFocusAdjustment(NineFocusTest.SbDesPhRedoxPhMvCalibration, NineFocusText.PhMv);
                            break;
                        }
                    case NineFocusTest.SbDesPhRedoxNtc30kCalibration:
                        {
                            NeedsDeviceGuiAttention = true;
                            var toolDoc = _xmlHelper.GetToolXml(ToolFileMeterList.ElementAt(SelectedToolSnrNtc30kIndex));
                            var indoc = _calibrationXmlHelper.CreateCalibrationXml(NineFocusTest.SbDesPhRedoxNtc30kCalibration);
                            _xmlHelper.ChangeXmlValue(ref indoc, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                            _xmlHelper.ChangeAllCalibMeterValues(toolDoc, ref indoc);

                            // Each of the five certified NTC points, 0 to 100 °C in 25 °C steps,
                            // is copied from the tool file into the import XML. They are matched
                            // by this identification text, including the Ω and ° characters.
                            var identificationString = "NTC 30 kΩ, 0 °C";
                            _xmlHelper.ChangeResistorCertValues(ref indoc, identificationString,
                                _xmlHelper.GetCertResistorValueFromToolFile(toolDoc, identificationString));
                            identificationString = "NTC 30 kΩ, 25 °C";
                            _xmlHelper.ChangeResistorCertValues(ref indoc, identificationString,
                                _xmlHelper.GetCertResistorValueFromToolFile(toolDoc, identificationString));
                            identificationString = "NTC 30 kΩ, 50 °C";
                            _xmlHelper.ChangeResistorCertValues(ref indoc, identificationString,
                                _xmlHelper.GetCertResistorValueFromToolFile(toolDoc, identificationString));
                            identificationString = "NTC 30 kΩ, 75 °C";
                            _xmlHelper.ChangeResistorCertValues(ref indoc, identificationString,
                                _xmlHelper.GetCertResistorValueFromToolFile(toolDoc, identificationString));
                            identificationString = "NTC 30 kΩ, 100 °C";
                            _xmlHelper.ChangeResistorCertValues(ref indoc, identificationString,
                                _xmlHelper.GetCertResistorValueFromToolFile(toolDoc, identificationString));
                            
                            indoc.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                            await _deviceCommunication.PushFile(CancellationTokenSource.Token, ServiceInterface.DeviceFileSystem.LocalTemporary, "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");

                            await DoNineFocusAdjustment(NineFocusTest.SbDesPhRedoxNtc30kCalibration, NineFocusText.Ntc30k);
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                // Failures while preparing or pushing files are written to the console, the
                // matching checklist item is marked cancelled, and the exception is passed on.
                Console.WriteLine(e);
                // Any test other than the pH/mV test maps to the Ntc30k item here.
                _nineFocusActivityHelper.SetResult(ExecutorResult.Canceled,
                    index == NineFocusTest.SbDesPhRedoxPhMvCalibration ? NineFocusText.PhMv : NineFocusText.Ntc30k, Checklist);
                TestIsRunning = false;
                // Rethrows the original exception, so the caller still sees the failure.
                throw;
            }
        }

        public bool AreAllMandatoryTestsDone()
        {
            // Both steps must be Passed; NotAvailable or Canceled on either one returns false.
            return _nineFocusActivityHelper.GetResult(NineFocusText.PhMv, Checklist) == ExecutorResult.Passed &&
                   _nineFocusActivityHelper.GetResult(NineFocusText.Ntc30k, Checklist) == ExecutorResult.Passed;
        }

        private async Task DoNineFocusAdjustment(NineFocusTest actJob, string textIdentifier)
        {
            //Start worker Thread
            TestIsRunning = true;

            // Set before the executor starts, because its state-change events can arrive at any
            // point afterwards and use this text to pick the item.
            actTestString = textIdentifier;

            // Clears any earlier Passed or Canceled outcome of this step while it runs again.
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            // The executor call runs on a thread-pool thread, so its state-change events can be
            // raised there rather than on the calling thread.
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null,
                                           CancellationTokenSource.Token, true);
            });
        }
    }
}
