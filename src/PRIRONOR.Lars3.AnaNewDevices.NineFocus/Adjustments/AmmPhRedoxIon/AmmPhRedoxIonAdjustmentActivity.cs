/*
 * Runs a checklist activity that adjusts one connected AmmPhRedoxIon module in three optional
 * steps: PhMv, Ntc30k and Pt1000. Initialization collects the connected modules and the tool XML
 * files in the config folder, and the selection indexes pick a module and a tool file.
 * StartAdjustmentJob fills an adjustment XML from those choices, pushes it to the device as
 * import.xml and runs the method executor. The executor's state changes come back through
 * MethodExecutorOnPropertyChanged, which writes Pass or Fail on the row named in actTestString.
 * That handler is attached on activation and detached on cancel, and deactivation cancels the
 * executor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments.AmmPhRedoxIon
{
    public class AmmPhRedoxIonAdjustmentActivity : ChecklistActivity
    {
        #region Properties

        private readonly INineFocusActivityHelper _nineFocusActivityHelper;
        private readonly ICore _core;
        public IMethodExecutor MethodExecutor;
        private AdjustmentXmlHelper _adjustmentXmlHelper;
        private bool testIsRunning;
        private readonly IDeviceCommunication _deviceCommunication;
        private ChecklistItem[] _items;
        private XmlHelper _xmlHelper;
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        /// <summary>
        /// Row text of the adjustment last started by DoNineFocusAdjustment. The executor handler
        /// writes the final result to this row, so it must be set before the executor runs.
        /// </summary>
        private string actTestString = "";

        #endregion

        #region Getter.Setter

        /// <summary>
        /// Display labels kept in the same order as VoltMeterToolFileList, so entry i labels file i
        /// and SelectedVoltMeterToolSnrIndex indexes both lists.
        /// </summary>
        public List<string> VoltMeterToolFilesSnrList { get; set; } = new List<string>();
        private List<string> VoltMeterToolFileList { get; set; } = new List<string>();

        /// <summary>
        /// Labels kept in the same order as ToolFileMeterList; both the Ntc30k and the Pt1000 index
        /// select from this pair.
        /// </summary>
        public List<string> ToolFilesMeterSnrList { get; set; } = new List<string>();
        private List<string> ToolFileMeterList { get; set; } = new List<string>();

        /// <summary>
        /// Serial numbers in the same order as ModuleList, so SelectedModuleIndex picks the serial
        /// used in the XML and in the record.
        /// </summary>
        private List<string> _serialNumbers { get; set; } = new List<string>();
        private List<INineFocusModuleDefinition> _foundModules;

        public override string Name => NineFocusText.AmmPhRedoxIonAdjustmentTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public bool NeedsDeviceGuiAttention { get; set; }

        /// <summary>
        /// False if either folder search found nothing; the view model then shows the missing tool
        /// file warning ahead of any other instruction.
        /// </summary>
        public bool HasAllToolFiles => VoltMeterToolFileList.Count > 0 && ToolFileMeterList.Count > 0;

        private ObservableCollection<string> moduleList = new ObservableCollection<string>();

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

        private int _selectedToolSnrNtc30kIndex;

        /// <summary>
        /// Selects the calibration meter tool file for the Ntc30k job. Once the activity has left
        /// AwaitingStart, setting it while no meter tool files were found throws an
        /// ArgumentException carrying the missing-file text.
        /// </summary>
        public int SelectedToolSnrNtc30kIndex
        {
            get { return _selectedToolSnrNtc30kIndex; }
            set
            {
                if (State != ChecklistActivityState.AwaitingStart && ToolFileMeterList.Count < 1)
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                _selectedToolSnrNtc30kIndex = value;
                RaisePropertyChanged("SelectedToolSnrNtc30kIndex");
            }
        }

        private int _selectedToolSnrPt1000Index;

        /// <summary>
        /// Same rule as the Ntc30k index, checked against the same meter file list, because both
        /// jobs draw from the calibkit_meter files.
        /// </summary>
        public int SelectedToolSnrPt1000Index
        {
            get { return _selectedToolSnrPt1000Index; }
            set
            {
                if (State != ChecklistActivityState.AwaitingStart && ToolFileMeterList.Count < 1)
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                _selectedToolSnrPt1000Index = value;
                RaisePropertyChanged("SelectedToolSnrPt1000Index");
            }
        }

        private int _selectedModuleIndex;

        public int SelectedModuleIndex
        {
            get { return _selectedModuleIndex; }
            set
            {
                _selectedModuleIndex = value;
                RaisePropertyChanged("SelectedModuleIndex");
            }
        }

        private int _selectedVoltMeterToolSnrIndex;

        /// <summary>
        /// Checked against the voltmeter list instead, because only the PhMv job reads that list.
        /// </summary>
        public int SelectedVoltMeterToolSnrIndex
        {
            get { return _selectedVoltMeterToolSnrIndex; }
            set
            {
                if (State != ChecklistActivityState.AwaitingStart && VoltMeterToolFileList.Count < 1)
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                _selectedVoltMeterToolSnrIndex = value;
                RaisePropertyChanged("SelectedVoltMeterToolSnrIndex");
            }
        }

        #endregion
        

        #region Constructor

        public AmmPhRedoxIonAdjustmentActivity(
            IRecordService recordService,
            IMethodExecutor methodExecutor,
            ICore core,
            INineFocusActivityHelper nineFocusActivityHelper,
            AdjustmentXmlHelper adjustmentXmlHelper,
            XmlHelper xmlHelper,
            IDeviceCommunication deviceCommunication,
            INineFocusBaseModuleManager nineFocusBaseModuleManager)
            : base(ChecklistActivityState.AwaitingStart, recordService)
        {
            _nineFocusActivityHelper = nineFocusActivityHelper;
            MethodExecutor = methodExecutor;
            _adjustmentXmlHelper = adjustmentXmlHelper;
            _xmlHelper = xmlHelper;
            _deviceCommunication = deviceCommunication;
            _nineFocusBaseModuleManager = nineFocusBaseModuleManager;
            _core = core;
        }

        /// <summary>
        /// Completes the activity straight away when the core is not connected. Otherwise it moves
        /// to Started when outside a workflow, and attaches the executor handler before the base
        /// activation runs.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
            }
            else
            {
                if (!IsPartOfAWorkflow)
                    State = ChecklistActivityState.Started;

                // Detached again in OnCancelAsync; while attached, every executor state change can
                // rewrite a checklist row.
                MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;
                await base.OnActivatedAsync(cancellationToken);
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The null-conditional call leaves ModuleList and _serialNumbers empty when there is
            // no module manager or no result. StartAdjustmentJob then fails on ElementAt, and its
            // catch records the row as Fail.
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.AmmPhRedoxIon);
            if (_foundModules != null)
            {
                foreach (var module in _foundModules)
                {
                    // Each label joins the localized channel and serial captions with the module's
                    // values, separated by four spaces.
                    ModuleList.Add(NineFocusText.Channel + ": " + module.ModuleChannel + "    " + NineFocusText.SNR + ": " + module.ModuleSerialNumber);
                    _serialNumbers.Add(module.ModuleSerialNumber);
                }
            }

            SelectedModuleIndex = 0;
            SelectedVoltMeterToolSnrIndex = 0;
            SelectedToolSnrNtc30kIndex = 0;
            SelectedToolSnrPt1000Index = 0;

            // Both searches match a substring of the file name, so any file in the config folder
            // whose name contains voltmeter or calibkit_meter is taken.
            CreateVoltMeterToolFileList(CommonBaseConstants.ConfigDataPath, "voltmeter");
            CreateToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. The result is true when Started with a remark or any
        /// checked option, and true whenever ReadyToFinish, whatever the content.
        /// </summary>
        public override bool HasUnsavedData =>
            State == ChecklistActivityState.Started &&
               (Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked))) ||
             State == ChecklistActivityState.ReadyToFinish;

        protected override async Task OnCancelAsync()
        {
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        private void MethodExecutorOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only MethodExecutorState changes are handled; other executor properties are ignored.
            if (e.PropertyName == "MethodExecutorState")
            {
                // A cancel only clears the flag, and the row keeps the NotAvailable value set when
                // the job started.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }

                // An error state counts as Fail. So does a finished run whose Result is anything
                // but Passed, for example NotAvailable.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState ||
                    MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    _nineFocusActivityHelper.SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, actTestString, Checklist);
                    TestIsRunning = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the three rows with fresh option arrays, so a reset drops earlier Pass/Fail
        /// marks. All rows use the optional category.
        /// </summary>
        protected override void OnReset()
        {
            const string checklistCategoryOptional = "NineFocus:Optional";

            _items = new[]
            {
                new ChecklistItem("A)", NineFocusText.PhMv, checklistCategoryOptional, CreateOptions()),
                new ChecklistItem("B)", NineFocusText.Ntc30k, checklistCategoryOptional, CreateOptions()),
                new ChecklistItem("C)", NineFocusText.Pt1000, checklistCategoryOptional, CreateOptions())
            };
            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        /// <summary>
        /// Returns new instances on each call, with NA checked, so every row starts as not
        /// available until a job sets its result. ChecklistOptions also calls this, so each read
        /// yields a new set.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption() { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption() { Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption() { Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable, IsChecked = true}
            };
        }

        /// <summary>
        /// Cancels any running executor method before the base deactivation.
        /// </summary>
        protected override void OnDeactivate()
        {
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }

        #endregion

        #region Other Methods
        /// <summary>
        /// The label is the file-name part of the path before its first underscore. For example,
        /// C:\cfg\4711_voltmeter.xml is cut to C:\cfg\4711 and labelled DVM SNR: 4711. IndexOf
        /// scans the whole path, so a path with no underscore makes Substring throw.
        /// </summary>
        private void CreateVoltMeterToolFileList(string path, string containsString)
        {
            VoltMeterToolFileList = Directory.GetFiles(path)
                .Where(file => Path.GetFileName(file).Contains(containsString))
                .ToList();
            foreach (var voltMeterToolFile in VoltMeterToolFileList)
            {
                VoltMeterToolFilesSnrList.Add("DVM SNR: " + Path.GetFileName(voltMeterToolFile.Substring(0, voltMeterToolFile.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        /// <summary>
        /// Same scheme as the voltmeter list, for calibkit_meter files, labelled Meter SNR.
        /// </summary>
        private void CreateToolFileList(string path, string containsString)
        {
            ToolFileMeterList = Directory.GetFiles(path)
                .Where(file => Path.GetFileName(file).Contains(containsString))
                .ToList();
            foreach (var voltMeterToolFile in ToolFileMeterList)
            {
                ToolFilesMeterSnrList.Add("Meter SNR: " + Path.GetFileName(voltMeterToolFile.Substring(0, voltMeterToolFile.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        protected override void CreateRecord()
        {
            var identificationPrefix = NineFocusText.AdjustmentsTitle + " " + NineFocusText.AmmPhRedoxIonAdjustmentTitle;
            // Ties the record to the module at SelectedModuleIndex through _foundModules and
            // _serialNumbers, prefixed with the adjustments and activity titles.
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules, _serialNumbers, SelectedModuleIndex, Remark, identificationPrefix);
        }

        /// <summary>
        /// Builds and pushes the adjustment file for one test, then starts it on the device. Any
        /// exception, including out-of-range selections and push failures, is written to the
        /// console, records Fail on the test's row and clears TestIsRunning.
        /// </summary>
        public async Task StartAdjustmentJob(NineFocusTest index)
        {
            try
            {
                // Set before the switch so the view model's commands disable at once.
                // DoNineFocusAdjustment sets it again, and later the executor handler or the catch
                // clears it.
                TestIsRunning = true;

                switch (index)
                {
                    case NineFocusTest.PhMvAdjustment:
                        NeedsDeviceGuiAttention = true;

                        // ElementAt throws ArgumentOutOfRangeException when the index is past the
                        // end, for example index 0 with no voltmeter files; the catch then marks
                        // the PhMv row Fail.
                        var voltMeterTool = _xmlHelper.GetToolXml(VoltMeterToolFileList.ElementAt(SelectedVoltMeterToolSnrIndex));
                        var adjXml = _adjustmentXmlHelper.CreateAdjustmentXml(NineFocusTest.PhMvAdjustment);
                        // The model param takes the tool's article_id, and the two snr entries
                        // take the tool's serial_id and the selected module's serial.
                        _xmlHelper.ChangeXmlValue(ref adjXml, "param", "model", _xmlHelper.ReadXmlParam(voltMeterTool, "article_id"));
                        _xmlHelper.ChangeSnrValue(ref adjXml, "LarsDvm", _xmlHelper.ReadXmlParam(voltMeterTool, "serial_id"));
                        _xmlHelper.ChangeSnrValue(ref adjXml, "LarsModule", _serialNumbers.ElementAt(SelectedModuleIndex));
                        // All three jobs save to the same temporary import.xml and push it under
                        // the same name, so each run replaces the previous file.
                        adjXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        // Awaited before DoNineFocusAdjustment, so the executor starts only after
                        // the push completes. A failed push skips the run and ends in the catch.
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token,
                            ServiceInterface.DeviceFileSystem.UserData, "import.xml",
                            CommonBaseConstants.StdTempPath + "\\import.xml");

                        await DoNineFocusAdjustment(NineFocusTest.PhMvAdjustment, NineFocusText.PhMv);
                        break;

                    case NineFocusTest.PhNtc30kAdjustment:
                        NeedsDeviceGuiAttention = true;

                        var adjNtc30kTool = _xmlHelper.GetToolXml(
                            ToolFileMeterList.ElementAt(SelectedToolSnrNtc30kIndex));

                        var adjNtc30kXml = _adjustmentXmlHelper.CreateAdjustmentXml(NineFocusTest.PhNtc30kAdjustment);
                        _xmlHelper.ChangeXmlValue(ref adjNtc30kXml, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        // Copies the meter tool's calibration values into the adjustment XML, then
                        // sets the certified values of the two reference resistors. Each resistor
                        // is looked up by its exact name string, which must therefore match the
                        // tool file.
                        _xmlHelper.ChangeAllCalibMeterValues(adjNtc30kTool, ref adjNtc30kXml);

                        var nameResistor30K0Degree = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref adjNtc30kXml, nameResistor30K0Degree, _xmlHelper.GetCertResistorValueFromToolFile(adjNtc30kTool, nameResistor30K0Degree));
                        var nameResistor30K100Degree = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref adjNtc30kXml, nameResistor30K100Degree, _xmlHelper.GetCertResistorValueFromToolFile(adjNtc30kTool, nameResistor30K100Degree));

                        adjNtc30kXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token,
                            ServiceInterface.DeviceFileSystem.UserData, "import.xml",
                            CommonBaseConstants.StdTempPath + "\\import.xml");

                        await DoNineFocusAdjustment(NineFocusTest.PhNtc30kAdjustment, NineFocusText.Ntc30k);
                        break;

                    case NineFocusTest.Pt1000Adjustment:
                        NeedsDeviceGuiAttention = true;

                        var adjPt1000Tool = _xmlHelper.GetToolXml(
                            ToolFileMeterList.ElementAt(SelectedToolSnrPt1000Index));

                        var adjPt1000Xml = _adjustmentXmlHelper.CreateAdjustmentXml(NineFocusTest.Pt1000Adjustment);
                        // Same build as Ntc30k, using the Pt1000 index and the two Pt1000
                        // reference resistors.
                        _xmlHelper.ChangeXmlValue(ref adjPt1000Xml, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(adjPt1000Tool, ref adjPt1000Xml);

                        var nameResistor1000Degree = "Pt1000, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref adjPt1000Xml, nameResistor1000Degree, _xmlHelper.GetCertResistorValueFromToolFile(adjPt1000Tool, nameResistor1000Degree));
                        nameResistor1000Degree = "Pt1000, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref adjPt1000Xml, nameResistor1000Degree, _xmlHelper.GetCertResistorValueFromToolFile(adjPt1000Tool, nameResistor1000Degree));

                        adjPt1000Xml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token,
                            ServiceInterface.DeviceFileSystem.UserData, "import.xml",
                            CommonBaseConstants.StdTempPath + "\\import.xml");

                        await DoNineFocusAdjustment(NineFocusTest.Pt1000Adjustment, NineFocusText.Pt1000);
                        break;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                // Maps the test back to its row; any test other than PhMv and Ntc30k falls to the
                // Pt1000 row.
                var failedTest = index == NineFocusTest.PhMvAdjustment ? NineFocusText.PhMv
                    : index == NineFocusTest.PhNtc30kAdjustment ? NineFocusText.Ntc30k : NineFocusText.Pt1000;
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed, failedTest, Checklist);
                TestIsRunning = false;
            }
        }

        public bool AreAllMandatoryTestsDone()
        {
            // Always true, because all three rows are optional, so CanProceed depends only on the
            // running state and validation errors.
            return true;
        }

        private async Task DoNineFocusAdjustment(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            // The row is reset to NotAvailable before the run, so a stale Pass or Fail does not
            // stay visible while the job executes.
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier,
                Checklist);
            // Runs the executor on a thread-pool task and awaits it. The pass/fail result reaches
            // the checklist through the MethodExecutorState handler, not through this call.
            await Task.Run(async () => { await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true); });
        }

        #endregion
    }
}
