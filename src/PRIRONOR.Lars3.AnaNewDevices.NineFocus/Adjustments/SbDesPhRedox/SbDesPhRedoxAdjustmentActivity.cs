/*
 * Runs the pH/mV and NTC 30 kΩ adjustments on a connected SbDesPhRedox module as a checklist
 * activity with two items. On initialize it lists the connected modules of that type and scans the
 * config data folder for voltmeter and calibkit_meter tool files. The three selected indexes then
 * pick one module, one voltmeter and one meter. Starting a job builds an import XML from the
 * adjustment template and the chosen tool file, pushes it to the device's temp file system and
 * runs the method executor. The executor's state changes are observed through PropertyChanged
 * while the activity is active; they write pass or fail into the checklist item named by
 * actTestString and clear TestIsRunning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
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

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments.SbDesPhRedox
{
    public class
        SbDesPhRedoxAdjustmentActivity : ChecklistActivity
    {
        private INineFocusActivityHelper _nineFocusActivityHelper;

        /// <summary>
        /// Display labels built from VoltMeterToolFileList, one per file and in the same order, so
        /// an index chosen in this list also indexes the file list.
        /// </summary>
        public List<string> VoltMeterToolFilesSnrList { get; set; } = new List<string>();
        private List<string> VoltMeterToolFileList = new List<string>();
        /// <summary>
        /// Display labels for ToolFileMeterList, kept in the same order so
        /// SelectedToolSnrNtc30kIndex indexes both lists alike.
        /// </summary>
        public List<string> ToolFilesMeterSnrList { get; set; } = new List<string>();
        private List<string> ToolFileMeterList = new List<string>();
        /// <summary>
        /// Filled in the same loop as ModuleList, so index i of both names the same module.
        /// SelectedModuleIndex indexes this list when the import XML and the record are built.
        /// </summary>
        private List<string> _serialNumbers = new List<string>();
        private ObservableCollection<string> moduleList = new ObservableCollection<string>();

        public override string Name
        {
            get { return NineFocusText.SbPhRedoxAdjustmentTitle; }
        }

        private ChecklistItem[] _items;

        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return CreateOptions(); }
        }

        /// <summary>
        /// Builds new option objects on every call, so each checklist item and each read of
        /// ChecklistOptions gets its own set. The not-available option starts checked.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultFail",
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable, IsChecked = true}
            };
        }

        protected override void OnDeactivate()
        {
            // Stops any running executor method before the base deactivation runs.
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }

        private readonly ICore _core;

        /// <exclude />
        public IMethodExecutor MethodExecutor;
        private AdjustmentXmlHelper _adjustmentXmlHelper;
        private bool testIsRunning;
        private readonly IDeviceCommunication _deviceCommunication;
        private XmlHelper _xmlHelper;
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        private List<INineFocusModuleDefinition> _foundModules;
        private int _selectedToolSnrNtc30kIndex;
        private int _selectedModuleIndex;
        private int _selectedVoltMeterToolSnrIndex;

        public SbDesPhRedoxAdjustmentActivity(IRecordService recordService, IMethodExecutor methodExecutor,
            ICore core, INineFocusActivityHelper nineFocusActivityHelper, AdjustmentXmlHelper adjustmentXmlHelper,
            XmlHelper xmlHelper, IDeviceCommunication deviceCommunication,
            INineFocusBaseModuleManager nineFocusBaseModuleManager) : base(ChecklistActivityState.Started, recordService)
        {
            _nineFocusActivityHelper = nineFocusActivityHelper;
            MethodExecutor = methodExecutor;
            _adjustmentXmlHelper = adjustmentXmlHelper;
            _xmlHelper = xmlHelper;
            _deviceCommunication = deviceCommunication;
            _nineFocusBaseModuleManager = nineFocusBaseModuleManager;
            _core = core;
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Without a connected core the activity completes at once and the executor handler is
            // never attached, so no result can be written by it.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
            }
            else
            {
                // Outside a workflow the state is put back to Started on each activation.
                if (!IsPartOfAWorkflow)
                    State = ChecklistActivityState.Started;

                // Attached on each activation and removed only in OnCancelAsync. This handler is
                // what turns executor completion into a checklist result.
                MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;
                await Task.FromResult(0);
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // With no module manager the null-conditional leaves _foundModules null; the loop is
            // then skipped and both ModuleList and _serialNumbers stay empty.
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(
                ModuleType.SbDesPhRedox);
            if (_foundModules != null)
            {
                foreach (var moduleInList in _foundModules)
                {
                    // Example: channel 2 and serial 1234 give the channel text, ": 2", four
                    // spaces, the SNR text and ": 1234".
                    ModuleList.Add(NineFocusText.Channel + ": " + moduleInList.ModuleChannel.ToString() +
                                   "    " + NineFocusText.SNR + ": " +
                                   moduleInList.ModuleSerialNumber);
                    _serialNumbers.Add(moduleInList.ModuleSerialNumber);
                }
            }

            //default index for module, voltmeter and meter
            SelectedModuleIndex = 0;
            // The indexes are set before the tool lists are built. Their setters only look at the
            // list count outside the Started state.
            SelectedVoltMeterToolSnrIndex = 0;
            SelectedToolSnrNtc30kIndex = 0;

            //get a list of voltmeter tools
            CreateVoltMeterToolFileList(CommonBaseConstants.ConfigDataPath, "voltmeter");

            //get a list of meter tools
            CreateToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");
            await base.OnInitializeAsync(cancellationToken);
        }

        public bool NeedsDeviceGuiAttention { get; set; }

        /// <summary>
        /// True only when at least one voltmeter and at least one meter tool file were found; the
        /// view model shows the missing-tool instruction otherwise.
        /// </summary>
        public bool HasAllToolFiles
        { get { return VoltMeterToolFileList.Count > 0 && ToolFileMeterList.Count > 0; } }

        public override bool HasUnsavedData
        {
            get
            {
                // && binds tighter than ||, so this reads (Started and (a remark or any checked
                // option)) or ReadyToFinish. ReadyToFinish counts as unsaved even with nothing
                // checked.
                return State == ChecklistActivityState.Started &&
                       (Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked))) ||
                       State == ChecklistActivityState.ReadyToFinish;
            }
        }

        protected override async Task OnCancelAsync()
        {
            // Detaches the executor handler attached in OnActivatedAsync, so a cancelled activity
            // no longer writes results.
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        public bool TestIsRunning
        {
            get { return testIsRunning; }
            set
            {
                testIsRunning = value;
                RaisePropertyChanged(nameof(TestIsRunning));
            }
        }

        public ObservableCollection<string> ModuleList
        {
            get { return moduleList; }
            set
            {
                moduleList = value;
                RaisePropertyChanged(nameof(ModuleList));
            }
        }

        private string
            actTestString = "";

        public int SelectedToolSnrNtc30kIndex
        {
            get { return _selectedToolSnrNtc30kIndex; }
            set
            {
                // Outside the Started state an empty meter list rejects any index with an
                // ArgumentException. The value is not range-checked here, so an index beyond the
                // list fails later in ElementAt inside StartAdjustmentJob.
                if (State != ChecklistActivityState.Started && ToolFileMeterList.Count < 1)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }

                _selectedToolSnrNtc30kIndex = value;
                RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            }
        }

        public int SelectedModuleIndex
        {
            get { return _selectedModuleIndex; }
            set
            {
                _selectedModuleIndex = value;
                RaisePropertyChanged(nameof(SelectedModuleIndex));
            }
        }

        public int SelectedVoltMeterToolSnrIndex
        {
            get { return _selectedVoltMeterToolSnrIndex; }
            set
            {
                // Same rule as the meter index, applied to the voltmeter tool list.
                if (State != ChecklistActivityState.Started && VoltMeterToolFileList.Count < 1)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }

                _selectedVoltMeterToolSnrIndex = value;
                RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            }
        }

        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MethodExecutor.MethodExecutorState))
            {
                // A cancelled method only clears the running flag. The item keeps the
                // not-available result set by DoNineFocusAdjustment.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }

                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState
                    || MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    // Any result other than Passed, including one after an error state, is stored
                    // as Failed against the item of the last started job.
                    _nineFocusActivityHelper.SetResult(
                        MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed,
                        actTestString, Checklist);
                    TestIsRunning = false;
                }
            }
        }

        protected override void OnReset()
        {
            var nineFocusGroup = "NineFocus:Optional";
            // Rebuilds both items with new option sets, so a reset puts each item back to not
            // available.
            _items = new[]
            {
                new ChecklistItem("A)", NineFocusText.PhMv, nineFocusGroup, CreateOptions()),
                new ChecklistItem("B)", NineFocusText.Ntc30k, nineFocusGroup, CreateOptions()),
            };
            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        private void CreateVoltMeterToolFileList(string path, string containsString)
        {
            // Matches on the file name only. The label keeps the full path up to its first
            // underscore and then strips the directory: ".../4711_voltmeter.xml" gives "DVM SNR:
            // 4711".
            VoltMeterToolFileList =
                Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (string toolFile in VoltMeterToolFileList)
            {
                VoltMeterToolFilesSnrList.Add(
                    "DVM SNR: " + Path.GetFileName(toolFile.Substring(0, toolFile.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        private void CreateToolFileList(string path, string containsString)
        {
            // Same scan as the voltmeter list: ".../815_calibkit_meter.xml" gives "Meter SNR:
            // 815".
            ToolFileMeterList =
                Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (string toolFile in ToolFileMeterList)
            {
                ToolFilesMeterSnrList.Add(
                    "Meter SNR: " + Path.GetFileName(toolFile.Substring(0, toolFile.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        protected override void CreateRecord()
        {
            var formName = NineFocusText.AdjustmentsTitle + " " + NineFocusText.SbPhRedoxAdjustmentTitle;
            // The record uses the module at SelectedModuleIndex out of _foundModules and
            // _serialNumbers.
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules, _serialNumbers,
                SelectedModuleIndex, Remark, formName);
        }

        public async Task StartAdjustmentJob(NineFocusTest index)
        {
            try
            {
                // Set before any file work so the commands disable at once; the catch block clears
                // it again on failure.
                TestIsRunning = true;
                switch (index)
                {
                    case NineFocusTest.SbDesPhRedoxMvAdjustment:
                    {
                        NeedsDeviceGuiAttention = true;
                        // ElementAt throws for an index outside the file list, and the catch below
                        // turns that into a failed item.
                        XDocument toolXml =
                            _xmlHelper.GetToolXml(VoltMeterToolFileList.ElementAt(SelectedVoltMeterToolSnrIndex));
                        XDocument importXml =
                            _adjustmentXmlHelper.CreateAdjustmentXml(NineFocusTest.SbDesPhRedoxMvAdjustment);
                        // The tool's article_id becomes the model parameter, and its serial_id
                        // becomes the LarsDvm serial.
                        _xmlHelper.ChangeXmlValue(ref importXml, "param", "model",
                            _xmlHelper.ReadXmlParam(toolXml, "article_id"));
                        _xmlHelper.ChangeSnrValue(ref importXml, "LarsDvm",
                            _xmlHelper.ReadXmlParam(toolXml, "serial_id"));
                        // The module serial comes from _serialNumbers at the same index as the
                        // module shown in ModuleList.
                        _xmlHelper.ChangeSnrValue(ref importXml, "LarsModule", _serialNumbers.ElementAt(SelectedModuleIndex));
                        // Both jobs write the same temp path, so each run overwrites the previous
                        // import.xml before it is pushed.
                        importXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        // Awaited, so the file is on the device's temp file system before the
                        // method is started.
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Temp,
                            "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusAdjustment(NineFocusTest.SbDesPhRedoxMvAdjustment,
                            NineFocusText.PhMv);
                        break;
                    }
                    case NineFocusTest.SbDesPhRedoxNtc30kAdjustment:
                    {
                        NeedsDeviceGuiAttention = true;
                        XDocument toolXml =
                            _xmlHelper.GetToolXml(ToolFileMeterList.ElementAt(SelectedToolSnrNtc30kIndex));
                        XDocument importXml =
                            _adjustmentXmlHelper.CreateAdjustmentXml(NineFocusTest.SbDesPhRedoxNtc30kAdjustment);
                        // Here the module serial goes into the snr parameter, unlike the mV job,
                        // which uses the LarsModule serial.
                        _xmlHelper.ChangeXmlValue(ref importXml, "param", "snr",
                            _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(toolXml, ref importXml);
                        // For the 0 °C and 100 °C points, the certified resistor value is read
                        // from the meter tool file node of this name. It is written into the
                        // import XML node of the same name.
                        string node = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref importXml, node,
                            _xmlHelper.GetCertResistorValueFromToolFile(toolXml, node));
                        node = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref importXml, node,
                            _xmlHelper.GetCertResistorValueFromToolFile(toolXml, node));
                        importXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Temp,
                            "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusAdjustment(NineFocusTest.SbDesPhRedoxNtc30kAdjustment,
                            NineFocusText.Ntc30k);
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                // Every failure, including a missing tool file, a push error or an index error, is
                // written to the console, fails the adjustment's item and clears the running flag.
                Console.WriteLine(exception);
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed,
                    index == NineFocusTest.SbDesPhRedoxMvAdjustment ? NineFocusText.PhMv : NineFocusText.Ntc30k, Checklist);
                TestIsRunning = false;
            }
        }

        public bool AreAllMandatoryTestsDone()
        {
            // Always true, so the view model's CanProceed depends only on TestIsRunning and
            // HasErrors.
            return true;
        }

        private async Task DoNineFocusAdjustment(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            // Remembered so MethodExecutorOnPropertyChanged writes the finished result to this
            // item.
            actTestString = textIdentifier;
            // The item is reset to not available before the run, so a cancelled run shows no
            // earlier pass or fail.
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            // The executor runs on a thread-pool thread, and the await returns when ExecuteMethod
            // completes. The result is written by the property-change handler, not here.
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }
    }
}
