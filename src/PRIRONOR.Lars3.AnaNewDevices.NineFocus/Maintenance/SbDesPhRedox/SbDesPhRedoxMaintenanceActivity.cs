/*
 * Runs a maintenance checklist for a connected SbDesPhRedox module with two items: a pH millivolt
 * adjustment and an NTC 30k adjustment. Initialization gathers the connected modules and the
 * voltmeter and calibration-meter tool files. StartAdjustmentJob then builds an import XML from
 * the selected tool and module, pushes it to the device, and runs the method through
 * MethodExecutor. The PropertyChanged handler, subscribed on activation and removed on cancel,
 * writes pass or fail into the checklist item named by actTestString and keeps each test's result
 * XML. AddMoreActivityResultData later writes that XML, the tool data and the module identity into
 * the record.
 */
#region Compilerswitches

#endregion

#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using ServiceInterface;

#endregion

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.SbDesPhRedox
{
    public class SbDesPhRedoxMaintenanceActivity : ChecklistReportActivity, IWorkflowConfiguratorActivity
    {
        #region Fields
        #region Private Fields
        private readonly INineFocusActivityHelper _nineFocusActivityHelper;
        private ChecklistItem[] _items;
        private readonly ICore _core;
        public readonly IMethodExecutor MethodExecutor;
        private MaintenanceXmlHelper _maintenanceXmlHelper;
        /// <summary>
        /// Backing field for TestIsRunning, so every change raises PropertyChanged.
        /// </summary>
        private bool testIsRunning;
        private readonly IDeviceCommunication _deviceCommunication;
        private XmlHelper _xmlHelper;
        /// <summary>
        /// Checklist text of the adjustment currently running. DoNineFocusAdjustment sets it and
        /// MethodExecutorOnPropertyChanged reads it to choose which item receives the result.
        /// </summary>
        private string actTestString = "";
        /// <summary>
        /// Result XML per test, reported in AddMoreActivityResultData. A rerun of the same test
        /// replaces the earlier entry.
        /// </summary>
        private Dictionary<NineFocusTest, System.Xml.Linq.XDocument> _methodResultDictionary;
        private readonly INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        /// <summary>
        /// Stays null when no module manager was injected. In that case the module lists below
        /// remain empty.
        /// </summary>
        private List<INineFocusModuleDefinition> _foundModules;
        private int _selectedToolSnrNtc30kIndex;
        /// <summary>
        /// The tool XML actually loaded for each test, kept so the record shows which certified
        /// tool was used.
        /// </summary>
        private Dictionary<NineFocusTest, System.Xml.Linq.XDocument> _usedCertificationToolData = new Dictionary<NineFocusTest, System.Xml.Linq.XDocument>(); 
        private int _selectedModuleIndex;
        private int _selectedVoltMeterToolSnrIndex;
        /// <summary>
        /// Display strings that run parallel to VoltMeterToolFileList. Entry i here describes the
        /// file at index i there, so the selected index works for both lists.
        /// </summary>
        public List<String> VoltMeterToolFilesSnrList { get; set; } = new List<string>();
        private List<string> VoltMeterToolFileList = new List<string>();
        public List<String> ToolFilesMeterSnrList { get; set; } = new List<string>();
        private List<string> ToolFileMeterList = new List<string>();
        /// <summary>
        /// _serialNumbers, _channels and moduleList are parallel lists. SetConfiguration removes
        /// entries at the same index from all three to keep them aligned.
        /// </summary>
        private List<string> _serialNumbers = new List<string>();
        private List<int> _channels = new List<int>();
        private ObservableCollection<string> moduleList = new ObservableCollection<string>();
        #endregion
        #region Properties
        public override string Name => NineFocusText.SbPhRedoxTestTitle;
        #endregion
        #endregion Fields
        #region Constructor
        /// <summary>
        /// The checklist starts in AwaitingStart. Items only exist after OnReset builds them.
        /// </summary>
        public SbDesPhRedoxMaintenanceActivity(IRecordService recordService,
            IMethodExecutor methodExecutor, ICore core, INineFocusActivityHelper nineFocusActivityHelper,
            MaintenanceXmlHelper maintenanceXmlHelper, XmlHelper xmlHelper, IDeviceCommunication deviceCommunication, INineFocusBaseModuleManager nineFocusBaseModuleManager) : base(ChecklistActivityState.AwaitingStart, recordService)
        {
            _nineFocusActivityHelper = nineFocusActivityHelper;
            MethodExecutor = methodExecutor;
            _maintenanceXmlHelper = maintenanceXmlHelper;
            _xmlHelper = xmlHelper;
            _deviceCommunication = deviceCommunication;
            _nineFocusBaseModuleManager = nineFocusBaseModuleManager;
            _core = core;
            _methodResultDictionary = new Dictionary<NineFocusTest, System.Xml.Linq.XDocument>();
        } 
        #endregion Constructor

        #region Protected Methods
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Without a connected core, the activity completes at once and never subscribes to the
            // executor or activates the base.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }
            // A standalone activity goes straight to Started. Inside a workflow, the state is left
            // as it is.
            if (!IsPartOfAWorkflow)
            {
                State = ChecklistActivityState.Started;
            }
            // Subscribing before base activation ensures executor state changes are seen from the
            // start.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;
            await base.OnActivatedAsync(cancellationToken);
        }
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            _foundModules =
                _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.SbDesPhRedox);
            if (_foundModules != null)
            {
                foreach (var moduleDefinition in _foundModules)
                {
                    // Builds entries shaped like "Channel: 3    SNR: 1234" from the localized
                    // texts. SetConfiguration finds a channel by the "Channel: 3" prefix, so this
                    // format must stay in step with it.
                    ModuleList.Add(NineFocusText.Channel + ": " +
                                   moduleDefinition.ModuleChannel.ToString() + "    " + NineFocusText.SNR +
                                   ": " + moduleDefinition.ModuleSerialNumber);
                    _serialNumbers.Add(moduleDefinition.ModuleSerialNumber);
                    _channels.Add(moduleDefinition.ModuleChannel);
                }
            }
            // All indices start at 0 even when a list is empty. A job started with nothing to
            // select then fails in StartAdjustmentJob's catch.
            SelectedModuleIndex = 0;
            SelectedVoltMeterToolSnrIndex = 0;
            SelectedToolSnrNtc30kIndex = 0;

            // Only files in the config folder whose names contain "voltmeter" or "calibkit_meter"
            // become selectable tools.
            CreateVoltMeterToolFileList(CommonBaseConstants.ConfigDataPath, "voltmeter");
            CreateToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");

            await base.OnInitializeAsync(cancellationToken);
        }



        /// <summary>
        /// Reduces to ReadyToFinish, or Started with a non-empty remark or any checked option.
        /// CreateOptions pre-checks NA, so a Started checklist with fresh items already counts as
        /// having unsaved data.
        /// </summary>
        public override bool HasUnsavedData => State == ChecklistActivityState.ReadyToFinish || (State == ChecklistActivityState.Started && !((Remark.Length <= 0) && !Checklist.Any(item => item.Options.Any(option => option.IsChecked))));

        protected override async Task OnCancelAsync()
        {
            // Detaches the handler so a cancelled activity no longer writes executor results into
            // its checklist.
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }
        #endregion
        #region Private Methods
        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MethodExecutor.MethodExecutorState))
            {
                // A cancelled method only clears the running flag. The checklist item keeps the
                // NotAvailable set by DoNineFocusAdjustment.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }
                // Finished and error states both report a result. Any executor result other than
                // Passed is recorded as Failed.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState ||
                    MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    _nineFocusActivityHelper.SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, actTestString, Checklist);

                    if (MethodExecutor.ResultXml != null)
                    {
                        // Stores the result XML only when the executor produced one, keyed by the
                        // executor's own test type.
                        _methodResultDictionary[MethodExecutor.TestType] = MethodExecutor.ResultXml;
                    }
                    TestIsRunning = false;
                }
            }
        }
        /// <summary>
        /// Returns new option instances on every call, so each checklist item gets its own set. NA
        /// is pre-checked, and AreAllMandatoryTestsDone reads an untested item as NotAvailable.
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
                new ChecklistItemOption
                {
                    Name = "Balance:NA",
                    RelatedResult = ExecutorResult.NotAvailable,
                    IsChecked = true
                }
            };
        }

        protected override void OnDeactivate()
        {
            // Cancels any running method when the view is left, before base deactivation.
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }

        /// <summary>
        /// Null until OnReset has run.
        /// </summary>
        public override IEnumerable<IChecklistItem> Checklist => _items;

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public bool NeedsDeviceGuiAttention { get; set; }

        /// <summary>
        /// Set true by StartAdjustmentJob and DoNineFocusAdjustment. Cleared by the executor
        /// handler or by StartAdjustmentJob's catch.
        /// </summary>
        public bool TestIsRunning
        {
            get => testIsRunning;
            set
            {
                testIsRunning = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<string> ModuleList
        {
            get => moduleList;
            set
            {
                moduleList = value;
                RaisePropertyChanged();
            }
        }

        public int SelectedToolSnrNtc30kIndex
        {
            get => _selectedToolSnrNtc30kIndex;
            set
            {
                _selectedToolSnrNtc30kIndex = value;
                RaisePropertyChanged();
            }
        }
        public int SelectedModuleIndex
        {
            get => _selectedModuleIndex;
            set
            {
                _selectedModuleIndex = value;
                RaisePropertyChanged();
            }
        }
        public int SelectedVoltMeterToolSnrIndex
        {
            get => _selectedVoltMeterToolSnrIndex;
            set
            {
                _selectedVoltMeterToolSnrIndex = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Builds the two mandatory items. Their titles are the same NineFocusText values passed as
        /// identifiers to SetResult and GetResult, so result lookups depend on them.
        /// </summary>
        protected override void OnReset()
        {
            var category = "NineFocus:Mandatory";
            _items = new[]
            {
                new ChecklistItem(
                    "A)",
                    NineFocusText.PhMv,
                    category, CreateOptions()),

                new ChecklistItem(
                    "B)",
                    NineFocusText.Ntc30k,
                    category, CreateOptions()),

            };
            base.OnReset();
        }
        /// <summary>
        /// Delegates the table to the shared helper so all NineFocus checklists render alike.
        /// </summary>
        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }
        #endregion Private Methods
        #region Methods

        /// <summary>
        /// The path is cut at its first underscore before the file name is taken. For a path ending
        /// in "\12345_voltmeter.xml" with no underscore in its folders, "DVM SNR: 12345" is added.
        /// A matching name without any underscore makes IndexOf return -1, and Substring throws.
        /// </summary>
        private void CreateVoltMeterToolFileList(string path, string containsString)
        {
            VoltMeterToolFileList = Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();

            foreach (var tool in VoltMeterToolFileList)
            {
                VoltMeterToolFilesSnrList.Add("DVM SNR: " + Path.GetFileName(tool.Substring(0, tool.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        /// <summary>
        /// Same derivation as for voltmeters: a path ending in "\678_calibkit_meter.xml" yields
        /// "Meter SNR: 678".
        /// </summary>
        private void CreateToolFileList(string path, string containsString)
        {
            ToolFileMeterList = Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();

            foreach (var tool in ToolFileMeterList)
            {
                ToolFilesMeterSnrList.Add("Meter SNR: " + Path.GetFileName(tool.Substring(0, tool.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        /// <summary>
        /// The record describes the module at SelectedModuleIndex, with the remark and the combined
        /// maintenance title.
        /// </summary>
        protected override void CreateRecord()
        {
            var testName = NineFocusText.MaintenanceTitle + " " + NineFocusText.SbPhRedoxTestTitle;
            _nineFocusActivityHelper.CreateModuleRecord(this.GetType().FullName, Checklist, _foundModules, _serialNumbers, SelectedModuleIndex, Remark, testName);
        }

        /// <summary>
        /// Both branches write the same temp file and push it as "import.xml", so each run
        /// overwrites the previous adjustment file. Exceptions are written to the console and clear
        /// TestIsRunning.
        /// </summary>
        public async Task StartAdjustmentJob(NineFocusTest index)
        {
            try
            {
                TestIsRunning = true;

                switch (index)
                {
                    case NineFocusTest.SbDesPhRedoxMvMaintenance:
                        NeedsDeviceGuiAttention = true;
                        // ElementAt throws when no voltmeter file exists at the selected index.
                        // The catch below then marks the pH mV item Failed.
                        var voltmeter = _xmlHelper.GetToolXml(VoltMeterToolFileList.ElementAt(SelectedVoltMeterToolSnrIndex));
                        // Keeps the loaded tool XML so the report names the voltmeter actually
                        // used.
                        _usedCertificationToolData[NineFocusTest.SbDesPhRedoxMvMaintenance] = voltmeter;
                        var maintenanceXml = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.SbDesPhRedoxMvMaintenance);
                        // The template gets the voltmeter's article_id as its model parameter. The
                        // next two lines set the voltmeter and module serial numbers.
                        _xmlHelper.ChangeXmlValue(ref maintenanceXml, "param", "model", _xmlHelper.ReadXmlParam(voltmeter, "article_id"));
                        _xmlHelper.ChangeSnrValue(ref maintenanceXml, "LarsDvm", _xmlHelper.ReadXmlParam(voltmeter, "serial_id"));
                        _xmlHelper.ChangeSnrValue(ref maintenanceXml, "LarsModule", _serialNumbers.ElementAt(SelectedModuleIndex));
                        maintenanceXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        // Uses the activity's cancellation token, so cancelling the activity also
                        // aborts the upload.
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Temp, "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusAdjustment(NineFocusTest.SbDesPhRedoxMvMaintenance, NineFocusText.PhMv);
                        break;
                    case NineFocusTest.SbDesPhRedoxNtc30kMaintenance:
                        NeedsDeviceGuiAttention = true;
                        // The NTC adjustment uses the calibration meter file selected by
                        // SelectedToolSnrNtc30kIndex.
                        var ntc30kToolFile = _xmlHelper.GetToolXml(ToolFileMeterList.ElementAt(SelectedToolSnrNtc30kIndex));
                        _usedCertificationToolData[NineFocusTest.SbDesPhRedoxNtc30kMaintenance] = ntc30kToolFile;
                        var ntcMaintenanceXml = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.SbDesPhRedoxNtc30kMaintenance);
                        // Writes the selected module's serial number into the template's snr
                        // parameter.
                        _xmlHelper.ChangeXmlValue(ref ntcMaintenanceXml, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(ntc30kToolFile, ref ntcMaintenanceXml);

                        // Copies the five certified resistor values by exact point name from the
                        // tool file into the template. Each name must match the spelling used in
                        // both XML files.
                        var name = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntcMaintenanceXml, name, _xmlHelper.GetCertResistorValueFromToolFile(ntc30kToolFile, name));
                        name = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntcMaintenanceXml, name, _xmlHelper.GetCertResistorValueFromToolFile(ntc30kToolFile, name));
                        name = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntcMaintenanceXml, name, _xmlHelper.GetCertResistorValueFromToolFile(ntc30kToolFile, name));
                        name = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntcMaintenanceXml, name, _xmlHelper.GetCertResistorValueFromToolFile(ntc30kToolFile, name));
                        name = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntcMaintenanceXml, name, _xmlHelper.GetCertResistorValueFromToolFile(ntc30kToolFile, name));

                        ntcMaintenanceXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Temp, "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");

                        await DoNineFocusAdjustment(NineFocusTest.SbDesPhRedoxNtc30kMaintenance, NineFocusText.Ntc30k);
                        break;
                }
            }
            catch (Exception e)
            {
                // Marks the requested test's item Failed. Any index other than the mV test maps to
                // the NTC 30k item.
                Console.WriteLine(e);
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed,
                    index == NineFocusTest.SbDesPhRedoxMvMaintenance ? NineFocusText.PhMv : NineFocusText.Ntc30k, Checklist);
                TestIsRunning = false;
            }
        }

        /// <summary>
        /// Always true outside a workflow. Inside one, both items must hold a result other than
        /// NotAvailable, which the NA default leaves in place until a run reports.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            return !IsPartOfAWorkflow || ((_nineFocusActivityHelper.GetResult(NineFocusText.PhMv, Checklist) != ExecutorResult.NotAvailable) &&
                    (_nineFocusActivityHelper.GetResult(NineFocusText.Ntc30k, Checklist) !=
                     ExecutorResult.NotAvailable));
        }

        /// <summary>
        /// Resets the item to NotAvailable first so a stale result never shows during the run. The
        /// awaited task ends when ExecuteMethod returns, but the pass or fail result arrives
        /// through MethodExecutorOnPropertyChanged.
        /// </summary>
        private async Task DoNineFocusAdjustment(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }
        #endregion Methods
        #region WorkflowConfiguration 
        /// <summary>
        /// Exports the current tool selections with the channel left UNDEFINED and no restriction
        /// flags set.
        /// </summary>
        public object GetWorkflowConfiguration()
        {
            return new NineFocusActivityConfiguration(Name)
            {
                ModulChannel = NineFocusActivityConfiguration.UNDEFINED,
                isOnlySelectedChannelAvailable = false,
                SelectedVoltMeterToolSnrIndex = SelectedVoltMeterToolSnrIndex,
                isOnlySelectedVoltMeterToolSnrIndexAvailable = false,
                SelectedToolSnrNtc30kIndex = SelectedToolSnrNtc30kIndex,
                isOnlySelectedToolSnrNtc30kIndexAvailable = false
            };
        }

        /// <summary>
        /// Returns false for any object that is not a NineFocusActivityConfiguration, leaving the
        /// selections untouched.
        /// </summary>
        public override bool SetConfiguration(object nineFocusActivityConf)
        {
            if (!(nineFocusActivityConf is NineFocusActivityConfiguration actConfiguration))
            {
                return false;
            }

            var channel = actConfiguration.ModulChannel;
            var isOnlySelectedChannelAvailable = actConfiguration.isOnlySelectedChannelAvailable;
            // A channel of -1 skips module preselection entirely.
            if (channel != -1)
            {
                var identChannel = NineFocusText.Channel + ": " + channel.ToString();
                // Example: entries for channels 1, 2 and 3, channel 2, restricted. Channel 1 is
                // removed and i steps back to 0, so channel 2 is checked at index 0 and selected.
                // Channel 3 at index 1 is then removed, leaving only channel 2.
                for (var i = 0; i < ModuleList.Count; i++)
                {
                    if (ModuleList[i].StartsWith(identChannel))
                    {
                        SelectedModuleIndex = i;
                    }
                    else
                    {
                        if (isOnlySelectedChannelAvailable)
                        {
                            ModuleList.RemoveAt(i);
                            _serialNumbers.RemoveAt(i);
                            _channels.RemoveAt(i);
                            i--;
                        }
                    }
                }
                if (isOnlySelectedChannelAvailable)
                {
                    // With the restriction, the single remaining entry is at index 0. If no entry
                    // matched, the lists end empty and the index stays 0.
                    SelectedModuleIndex = 0;
                }
            }
            // A tool index is taken only if it is defined and within the current list. Otherwise
            // the earlier selection stays.
            if (actConfiguration.SelectedVoltMeterToolSnrIndex != NineFocusActivityConfiguration.UNDEFINED && VoltMeterToolFilesSnrList.Count > actConfiguration.SelectedVoltMeterToolSnrIndex)
            {
                SelectedVoltMeterToolSnrIndex = actConfiguration.SelectedVoltMeterToolSnrIndex;
            }
            if (actConfiguration.SelectedToolSnrNtc30kIndex != NineFocusActivityConfiguration.UNDEFINED && ToolFileMeterList.Count > actConfiguration.SelectedToolSnrNtc30kIndex)
            {
                SelectedToolSnrNtc30kIndex = actConfiguration.SelectedToolSnrNtc30kIndex;
            }
            return true;
        }

        /// <summary>
        /// Carries only an undefined channel, unlike GetWorkflowConfiguration, which also exports
        /// the tool indices.
        /// </summary>
        public override object GetConfiguration()
        {
            return new NineFocusActivityConfiguration(Name)
            {
                ModulChannel = NineFocusActivityConfiguration.UNDEFINED
            };
        } 
        #endregion WorkflowConfiguration


        /// <summary>
        /// Indexes _serialNumbers and _channels with SelectedModuleIndex, so it throws if no module
        /// entry exists at that index.
        /// </summary>
        protected override void AddMoreActivityResultData(ref BinSection BinEntry)
        {

            // Add Module type information.
            NineFocusActivityReportHelper.AddModulTypeToBinEntry(ModuleType.SbDesPhRedox, ref BinEntry);
            // Add Serial number.
            NineFocusActivityReportHelper.AddSerialNoToBinEntry(_serialNumbers[SelectedModuleIndex], ref BinEntry);
            // Add Channel numbers.
            NineFocusActivityReportHelper.AddChannelToBinEntry(_channels[SelectedModuleIndex].ToString(), ref BinEntry);
            // Add Maintenance measurements values & state to record.
            NineFocusActivityReportHelper.AddMethodResultsToBinEntry(this, ref BinEntry, _methodResultDictionary);
            // Report the used tool files
            NineFocusActivityReportHelper.AddMethodResultToolDataToBinEntry(this, ref BinEntry, _usedCertificationToolData);
        }

    }
}
