/*
 * Runs two function tests, pH/mV and NTC 30 kΩ, on connected modules of type SbDesPhRedox and
 * writes each outcome into its own checklist row. On initialization it gathers the connected
 * modules and the voltmeter and meter tool files from the config data folder, keeping display
 * lists parallel to serial-number and file-path lists so one selected index addresses both.
 * StartAdjustmentJob fills a function-test XML from the selected tool file and module, pushes it
 * to the device as import.xml, then starts the method executor. Executor state changes come back
 * through MethodExecutorOnPropertyChanged, which sets Passed or Failed on the row named by
 * actTestString and clears TestIsRunning. That handler is subscribed in OnActivatedAsync and
 * removed in OnCancelAsync.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.SbPhRedox
{
    /// <summary>
    /// Checklist activity with two rows, A) for pH/mV and B) for NTC 30 kΩ; results are set by row
    /// text through the activity helper, not by index.
    /// </summary>
    public class SbPhRedoxTestsActivity : ChecklistActivity
    {
        private INineFocusActivityHelper _nineFocusActivityHelper;
        private ChecklistItem[] _items;
        private readonly ICore _core;
        /// <summary>
        /// Cancelled in OnDeactivate; its PropertyChanged event is the only path by which a
        /// finished test reports back here.
        /// </summary>
        public IMethodExecutor MethodExecutor;
        private FunctionTestsXmlHelper _functionTestsXmlHelper;
        private bool testIsRunning;
        private readonly IDeviceCommunication _deviceCommunication;
        private XmlHelper _xmlHelper;
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        private List<INineFocusModuleDefinition> _foundModules;

        public override string Name => NineFocusText.SbPhRedoxTestTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public bool NeedsDeviceGuiAttention { get; set; }

        /// <summary>
        /// Checklist text of the test now running; set by DoNineFocusAdjustment before the executor
        /// starts so the state handler knows which row gets the result.
        /// </summary>
        private string actTestString = "";

        /// <summary>
        /// Display strings shown to the user, same order as VoltMeterToolFileList, so
        /// SelectedVoltMeterToolSnrIndex picks both the label and the file path.
        /// </summary>
        public List<string> VoltMeterToolFilesSnrList { get; set; } = new List<string>();
        private List<string> VoltMeterToolFileList = new List<string>();

        /// <summary>
        /// Display strings in the same order as ToolFileMeterList, indexed by
        /// SelectedToolSnrNtc30kIndex.
        /// </summary>
        public List<string> ToolFilesMeterSnrList { get; set; } = new List<string>();
        private List<string> ToolFileMeterList = new List<string>();

        /// <summary>
        /// Module serials in the same order as ModuleList and _foundModules; SelectedModuleIndex
        /// indexes all three.
        /// </summary>
        private List<string> _serialNumbers = new List<string>();
        /// <summary>
        /// Both kinds of tool file must be present; the view model shows a missing-tool-file
        /// instruction when this is false.
        /// </summary>
        public bool HasAllToolFiles => VoltMeterToolFileList.Count > 0 && ToolFileMeterList.Count > 0;

        public bool TestIsRunning
        {
            get => testIsRunning;
            set
            {
                testIsRunning = value;
                RaisePropertyChanged(nameof(TestIsRunning));
            }
        }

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

        private int _selectedToolSnrNtc30kIndex;
        public int SelectedToolSnrNtc30kIndex
        {
            get => _selectedToolSnrNtc30kIndex;
            set
            {
                // Throws only when all three hold: state is not Started, no meter tool file was
                // found, and the activity runs outside a workflow.
                if (State != ChecklistActivityState.Started && ToolFileMeterList.Count < 1 && !IsPartOfAWorkflow)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }

                _selectedToolSnrNtc30kIndex = value;
                RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            }
        }

        private int _selectedModuleIndex;
        public int SelectedModuleIndex
        {
            get => _selectedModuleIndex;
            set
            {
                _selectedModuleIndex = value;
                RaisePropertyChanged(nameof(SelectedModuleIndex));
            }
        }

        private int _selectedVoltMeterToolSnrIndex;
        public int SelectedVoltMeterToolSnrIndex
        {
            get => _selectedVoltMeterToolSnrIndex;
            set
            {
                if (State != ChecklistActivityState.Started && VoltMeterToolFileList.Count < 1 && !IsPartOfAWorkflow)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }

                _selectedVoltMeterToolSnrIndex = value;
                RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            }
        }

        /// <summary>
        /// Builds a fresh Pass/Fail/NA set on every call, so each checklist row and each read of
        /// ChecklistOptions gets its own option objects; NA starts checked.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[] {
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
                new ChecklistItemOption()
                {
                    Name = "Balance:NA",
                    IsChecked = true,
                    RelatedResult = ExecutorResult.NotAvailable
                },
            };
        }

        protected override void OnDeactivate()
        {
            // The running method is cancelled before the base deactivation runs.
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }

        public SbPhRedoxTestsActivity(IRecordService recordService, IMethodExecutor methodExecutor, ICore core,
            INineFocusActivityHelper nineFocusActivityHelper, FunctionTestsXmlHelper functionTestsXmlHelper,
            XmlHelper xmlHelper, IDeviceCommunication deviceCommunication,
            INineFocusBaseModuleManager nineFocusBaseModuleManager) : base(ChecklistActivityState.Started, recordService)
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
            // Without a connected core the activity completes at once and never subscribes to the
            // executor.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            if (!IsPartOfAWorkflow)
            {
                State = ChecklistActivityState.Started;
            }

            // Removed again in OnCancelAsync.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;

            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // If the module manager is null or returns null, ModuleList and _serialNumbers stay
            // empty. Entries are appended, giving labels such as "Channel: 2    SNR: 1234" paired
            // with serial "1234".
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.SbDesPhRedox);
            if (_foundModules != null)
            {
                foreach (var foundModule in _foundModules)
                {
                    ModuleList.Add($"{NineFocusText.Channel}: {foundModule.ModuleChannel}    {NineFocusText.SNR}: {foundModule.ModuleSerialNumber}");
                    _serialNumbers.Add(foundModule.ModuleSerialNumber);
                }
            }

            // Selection is reset to the first module and first tool file of each kind; the two
            // tool setters run their guard here, before the file lists below are built.
            SelectedModuleIndex = 0;
            SelectedVoltMeterToolSnrIndex = 0;
            SelectedToolSnrNtc30kIndex = 0;

            // Only files in the config data folder whose names contain these fragments are used as
            // tool files.
            CreateVoltMeterToolFileList(CommonBaseConstants.ConfigDataPath, "voltmeter");
            CreateToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// While Started this is true as soon as any row exists, because every row's NA option
        /// starts checked; ReadyToFinish always counts as unsaved.
        /// </summary>
        public override bool HasUnsavedData => (State == ChecklistActivityState.Started &&
                                            (Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked))))
                                           || State == ChecklistActivityState.ReadyToFinish;

        protected override async Task OnCancelAsync()
        {
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        /// <summary>
        /// Reacts only to executor state changes; other property changes are ignored.
        /// </summary>
        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MethodExecutor.MethodExecutorState))
            {
                // A cancelled run only clears the flag, so the row keeps the NotAvailable set when
                // the test started.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }

                // The error state is handled with the finished state: any result other than
                // Passed, including after an error, marks the row Failed.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState
                    || MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    if (MethodExecutor.Result == ExecutorResult.Passed)
                    {
                        _nineFocusActivityHelper.SetResult(ExecutorResult.Passed, actTestString, Checklist);                        
                    }
                    else
                    {
                        _nineFocusActivityHelper.SetResult(ExecutorResult.Failed, actTestString, Checklist);
                    }
                    TestIsRunning = false;
                }
            }
        }
        
        /// <summary>
        /// Rebuilding the rows on each reset discards earlier results; the row texts must match the
        /// texts passed to SetResult by the tests.
        /// </summary>
        protected override void OnReset()
        {
            const string standardText = "NineFocus:Optional";
            _items = new[] {
                new ChecklistItem("A)", NineFocusText.PhMv, standardText, CreateOptions()),
                new ChecklistItem("B)", NineFocusText.Ntc30k, standardText, CreateOptions()),                
            };

            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        /// <summary>
        /// Serial is the file name up to the first underscore, taken from the full path then
        /// stripped of folders, e.g. "C:\cfg\1234_voltmeter.xml" gives "DVM SNR: 1234". The path
        /// list is replaced while the display list is appended to.
        /// </summary>
        private void CreateVoltMeterToolFileList(string path, string containsString)
        {
            VoltMeterToolFileList = Directory.GetFiles(path).Where((@file) => Path.GetFileName(@file).Contains(containsString)).ToList();
            foreach (var s in VoltMeterToolFileList)
            {
                VoltMeterToolFilesSnrList.Add("DVM SNR: " + Path.GetFileName(s.Substring(0, s.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        /// <summary>
        /// Same scheme as CreateVoltMeterToolFileList with the "Meter SNR: " prefix, e.g.
        /// "C:\cfg\77_calibkit_meter.xml" gives "Meter SNR: 77".
        /// </summary>
        private void CreateToolFileList(string path, string containsString)
        {
            ToolFileMeterList = Directory.GetFiles(path).Where((@file) => Path.GetFileName(@file).Contains(containsString)).ToList();
            foreach (var s in ToolFileMeterList)
            {
                ToolFilesMeterSnrList.Add("Meter SNR: " + Path.GetFileName(s.Substring(0, s.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        protected override void CreateRecord()
        {
            var recordString = NineFocusText.FunctionTest + " " + NineFocusText.SbPhRedoxTestTitle;
            // The selected module index lets the helper pick which module's data goes into the
            // record.
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules, _serialNumbers, SelectedModuleIndex, Remark, recordString);
        }

        public async Task StartAdjustmentJob(NineFocusTest index)
        {
            try
            {
                TestIsRunning = true;

                switch (index)
                {
                    case NineFocusTest.SbDesPhRedoxMvFunctionTest:
                        // While the test runs, the view model shows the instruction to press the
                        // test buttons.
                        NeedsDeviceGuiAttention = true;
                        // The selected index points into the file list, which is in the same order
                        // as VoltMeterToolFilesSnrList shown to the user. With no files, ElementAt
                        // throws and the catch below records the test as failed.
                        var translatedToolFile = _xmlHelper.GetToolXml(VoltMeterToolFileList.ElementAt(SelectedVoltMeterToolSnrIndex));
                        var functionTestXml = _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.SbDesPhRedoxMvFunctionTest);
                        // Model comes from the tool file's article_id, the LarsDvm serial from its
                        // serial_id, and the LarsModule serial from the selected module.
                        _xmlHelper.ChangeXmlValue(ref functionTestXml, "param", "model", _xmlHelper.ReadXmlParam(translatedToolFile, "article_id"));
                        _xmlHelper.ChangeSnrValue(ref functionTestXml, "LarsDvm", _xmlHelper.ReadXmlParam(translatedToolFile, "serial_id"));
                        _xmlHelper.ChangeSnrValue(ref functionTestXml, "LarsModule", _serialNumbers.ElementAt(SelectedModuleIndex));

                        // Both tests write to the same temp path and device file name, so each run
                        // overwrites the previous import.xml.
                        functionTestXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Application,
                            "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");

                        // The method is started only after the push has completed, so it runs
                        // against this run's import.xml.
                        await DoNineFocusAdjustment(NineFocusTest.SbDesPhRedoxMvFunctionTest, NineFocusText.PhMv);
                        break;

                    case NineFocusTest.SbDesPhRedoxNtc30kFunctionTest:
                        NeedsDeviceGuiAttention = true;
                        // Uses the calibration-kit meter file chosen by
                        // SelectedToolSnrNtc30kIndex.
                        var translatedToolFileNtc30k = _xmlHelper.GetToolXml(ToolFileMeterList.ElementAt(SelectedToolSnrNtc30kIndex));
                        var functionTestXmlNtc30k =
                            _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.SbDesPhRedoxNtc30kFunctionTest);
                        _xmlHelper.ChangeXmlValue(ref functionTestXmlNtc30k, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        // Copies the meter calibration values from the tool file into the test XML
                        // before the resistor points are filled.
                        _xmlHelper.ChangeAllCalibMeterValues(translatedToolFileNtc30k, ref functionTestXmlNtc30k);
                        // Five certified resistor points, 0 to 100 °C in steps of 25; each label
                        // is both the lookup key in the tool file and the target in the test XML,
                        // so the texts must match exactly.
                        var resistorValue = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref functionTestXmlNtc30k, resistorValue, 
                            _xmlHelper.GetCertResistorValueFromToolFile(translatedToolFileNtc30k, resistorValue));
                        
                        resistorValue = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref functionTestXmlNtc30k, resistorValue, 
                            _xmlHelper.GetCertResistorValueFromToolFile(translatedToolFileNtc30k, resistorValue));
                        
                        resistorValue = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref functionTestXmlNtc30k, resistorValue, 
                            _xmlHelper.GetCertResistorValueFromToolFile(translatedToolFileNtc30k, resistorValue));
                        
                        resistorValue = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref functionTestXmlNtc30k, resistorValue, 
                            _xmlHelper.GetCertResistorValueFromToolFile(translatedToolFileNtc30k, resistorValue));
                        
                        resistorValue = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref functionTestXmlNtc30k, resistorValue, 
                            _xmlHelper.GetCertResistorValueFromToolFile(translatedToolFileNtc30k, resistorValue));

                        functionTestXmlNtc30k.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Application,
                            "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");

                        await DoNineFocusAdjustment(NineFocusTest.SbDesPhRedoxNtc30kFunctionTest, NineFocusText.Ntc30k);
                        break;
                }
            }
            catch (Exception e)
            {
                // Catches failures while building or pushing the XML or starting the method; the
                // row for the requested test is marked Failed and the running flag is cleared.
                Console.WriteLine(e);
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed,
                    index == NineFocusTest.SbDesPhRedoxMvFunctionTest ? NineFocusText.PhMv : NineFocusText.Ntc30k, Checklist);
                TestIsRunning = false;
            }
        }

        /// <summary>
        /// Fixed true, so CanProceed depends only on the running flag and validation errors.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            return true;
        }

        /// <summary>
        /// Marks the row NotAvailable first so an earlier Pass or Fail is cleared while the new run
        /// is in progress.
        /// </summary>
        private async Task DoNineFocusAdjustment(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);

            // The executor runs on the thread pool; awaiting it keeps the caller's task open until
            // the method returns, while the result reaches the checklist through the state
            // handler.
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }
    }
}
