/*
 * Drives a checklist step that runs two adjustments on a connected AMM Cond module. On
 * initialization it lists the connected modules with their serial numbers and gathers tool files
 * from the config data folder. The view model then calls StartAdjustmentJob, which builds an
 * adjustment XML, saves it as import.xml, pushes it to the device and starts the executor. Results
 * come back through the executor's PropertyChanged event, which marks the checklist item named by
 * actTestString as passed or failed. SelectedModuleIndex indexes _serialNumbers and
 * SelectedToolSnrIndex indexes ToolFileList, so both lists must be filled before a job starts.
 */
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
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments.AmmCond
{
    /// <summary>
    /// Checklist step that adjusts the internal and external NTC 30 kΩ sensors of a connected
    /// AMM Cond module, pushing an import.xml to the device before each run.
    /// </summary>
    public class AmmCondAdjustmentActivity : ChecklistActivity
    {
        private INineFocusActivityHelper _nineFocusActivityHelper;
        private ChecklistItem[] _items;
        private readonly ICore _core;
        public IMethodExecutor MethodExecutor;
        private AdjustmentXmlHelper _adjustmentXmlHelper;
        private bool testIsRunning;
        private readonly IDeviceCommunication _deviceCommunication;
        private XmlHelper _xmlHelper;
        /// <summary>
        /// Stays null when no module manager was injected, and is passed to CreateModuleRecord as
        /// it is.
        /// </summary>
        private List<INineFocusModuleDefinition> _foundModules;
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        private int _selectedModuleIndex;
        private int _selectedToolSnrIndex;
        public override string Name => NineFocusText.AmmCondAdjustmentTitle;
        public override IEnumerable<IChecklistItem> Checklist => _items;
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();
        /// <summary>
        /// Display labels built in CreateToolFileList, one for each entry of ToolFileList and in
        /// the same order, so SelectedToolSnrIndex picks matching entries in both lists.
        /// </summary>
        public List<string> ToolFilesSnrList { get; set; } = new();
        private List<string> ToolFileList = new(); //complete name, not only the SNR

        /// <summary>
        /// Set to true whenever a job starts. While TestIsRunning is also true, the view model
        /// shows the check-and-adjust instruction instead of the waiting text.
        /// </summary>
        public bool NeedsDeviceGuiAttention { get; set; }
        /// <summary>
        /// True once at least one tool file was found. Otherwise the view model shows the tool-file
        /// warning above every other message.
        /// </summary>
        public bool HasAllToolFiles => ToolFileList.Count > 0;

        /// <summary>
        /// Set to true when a job starts. It goes back to false when the executor reports cancel,
        /// finish or error, or when StartAdjustmentJob catches an exception. Each change raises
        /// PropertyChanged, which the view model uses to refresh its commands and instruction.
        /// </summary>
        public bool TestIsRunning
        {
            get => testIsRunning;
            set
            {
                testIsRunning = value;
                RaisePropertyChanged(nameof(TestIsRunning));
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> ModuleList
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

        public int SelectedToolSnrIndex
        {
            get => _selectedToolSnrIndex;
            set
            {
                // Once the activity has left AwaitingStart, any selection is refused with an
                // ArgumentException while ToolFileList is empty, because the index would point at
                // nothing.
                if (State != ChecklistActivityState.AwaitingStart && ToolFileList.Count < 1)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }
                _selectedToolSnrIndex = value;
                RaisePropertyChanged(nameof(SelectedToolSnrIndex));
            }
        }
        protected override void CreateRecord()
        {
            var activityName = NineFocusText.AdjustmentsTitle + " " + NineFocusText.AmmCondAdjustmentTitle;
            // The helper receives the found modules and serial numbers together with
            // SelectedModuleIndex, plus the remark and a title made of the adjustments heading and
            // this step's name.
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules, _serialNumbers, SelectedModuleIndex, Remark, activityName);
        }

        /// <summary>
        /// Returns a new array on every call, so each checklist item and each read of
        /// ChecklistOptions gets its own option objects. Not Available starts checked.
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
            // The executor is cancelled before the base class deactivates the step.
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }

        private List<string> _serialNumbers = new();
        private ObservableCollection<string> moduleList = new();
        /// <summary>
        /// Identifier of the checklist item for the job in progress. DoNineFocusAdjustment sets it
        /// and MethodExecutorOnPropertyChanged reads it when a result arrives.
        /// </summary>
        private string actTestString = "";

        /// <summary>
        /// Every instance starts in AwaitingStart. The constructor only stores dependencies, and
        /// module and tool-file discovery waits for OnInitializeAsync.
        /// </summary>
        public AmmCondAdjustmentActivity(
            IRecordService recordService,
            IMethodExecutor methodExecutor,
            ICore core,
            INineFocusActivityHelper nineFocusActivityHelper,
            AdjustmentXmlHelper adjustmentXmlHelper,
            XmlHelper xmlHelper,
            IDeviceCommunication deviceCommunication,
            INineFocusBaseModuleManager nineFocusBaseModuleManager
        ) : base(ChecklistActivityState.AwaitingStart, recordService)
        {
            _nineFocusActivityHelper = nineFocusActivityHelper;
            MethodExecutor = methodExecutor;
            _adjustmentXmlHelper = adjustmentXmlHelper;
            _xmlHelper = xmlHelper;
            _deviceCommunication = deviceCommunication;
            _nineFocusBaseModuleManager = nineFocusBaseModuleManager;
            _core = core;
        }

        protected override async Task OnActivatedAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Without a connected core the step completes at once and never subscribes to the
            // executor.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            // Inside a workflow the state is left unchanged here. A standalone step moves straight
            // to Started.
            if (!IsPartOfAWorkflow)
            {
                State = ChecklistActivityState.Started;
            }

            // OnCancelAsync removes this handler. Job results reach the checklist only while it is
            // attached.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;

            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // With no module manager or no AMM Cond module connected, ModuleList and _serialNumbers stay
            // empty and a later ElementAt on them throws.
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.AmmCond);

            if (_foundModules != null)
            {
                foreach (var moduleDefinition in _foundModules)
                {
                    // Each entry combines the localized channel label and number with the SNR
                    // label and serial. It shares its index with the matching _serialNumbers
                    // entry.
                    ModuleList.Add(NineFocusText.Channel + ": " + moduleDefinition.ModuleChannel + "    " + NineFocusText.SNR + ": " + moduleDefinition.ModuleSerialNumber);
                    _serialNumbers.Add(moduleDefinition.ModuleSerialNumber);
                }
            }

            SelectedModuleIndex = 0;
            SelectedToolSnrIndex = 0;
            // Keeps the full paths of files in the config data folder whose file name contains
            // calibkit_meter.
            CreateToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");

            await base.OnInitializeAsync(cancellationToken);
        }

        public override bool HasUnsavedData
        {
            get
            {
                // Counts as unsaved once Started with a non-empty remark or any checked option,
                // and always when ReadyToFinish.
                if (State == ChecklistActivityState.Started && (Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked))))
                {
                    return true;
                }

                return State == ChecklistActivityState.ReadyToFinish;
            }

        }
        protected override async Task OnCancelAsync()
        {
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        private void MethodExecutorOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only MethodExecutorState changes matter; other executor properties are ignored.
            if (e.PropertyName != nameof(MethodExecutor.MethodExecutorState)) return;
            // A cancelled run only clears the running flag. The item keeps the Not Available
            // result that DoNineFocusAdjustment set before the run.
            if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
            {
                TestIsRunning = false;
            }
            if (MethodExecutor.MethodExecutorState is MethodExecutorState.MethodFinishedState or MethodExecutorState.ExecuteMethodErrorState)
            {
                // Any result other than Passed is stored as Failed. For example,
                // ExecuteMethodErrorState with Result NotAvailable marks the item named by
                // actTestString as Failed.
                _nineFocusActivityHelper.SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, actTestString, Checklist);
                TestIsRunning = false;
            }
        }

        protected override void OnReset()
        {
            const string balanceString = "NineFocus:Optional";

            // The two item descriptions are the same texts that StartAdjustmentJob passes as
            // identifiers to SetResult, so item A receives the internal result and item B the
            // external one.
            _items = new ChecklistItem[] {
                  new ChecklistItem("A)", NineFocusText.InclNtc30k, balanceString, CreateOptions()),
                  new ChecklistItem("B)", NineFocusText.ExternalNtc30k, balanceString, CreateOptions()),
            };
            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        private void CreateToolFileList(string path, string containsString)
        {
            // Only the file name is matched against containsString, with a case-sensitive
            // Contains. The full paths are kept for reading the tool XML later.
            ToolFileList = Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();

            foreach (var file in ToolFileList)
            {
                // The label uses the text before the first underscore of the full path, reduced to
                // a file name. For example, C:\cfg\1234_calibkit_meter.xml gives C:\cfg\1234, then
                // 1234, then "Meter SNR: 1234".
                ToolFilesSnrList.Add("Meter SNR: " + Path.GetFileName(file.Substring(0, file.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        public async Task StartAdjustmentJob(NineFocusTest index)
        {
            try
            {
                // Set before the switch so the commands are already disabled while the XML is
                // prepared and pushed.
                TestIsRunning = true;
                switch (index)
                {
                    case NineFocusTest.InclNtc30kAdjustment:
                        NeedsDeviceGuiAttention = true;

                        var rootAutoAdjust = _adjustmentXmlHelper.CreateAdjustmentXml(NineFocusTest.InclNtc30kAdjustment);
                        // Only the module serial number is written into the generated XML; the
                        // internal adjustment reads no tool file.
                        _xmlHelper.ChangeXmlValue(ref rootAutoAdjust, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        // The file is saved under StdTempPath and pushed to the device's user
                        // memory as import.xml. The push is awaited before the method is started.
                        rootAutoAdjust.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.UserMemory, "import.xml",
                            CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusAdjustment(NineFocusTest.InclNtc30kAdjustment, NineFocusText.InclNtc30k);
                        break;

                    case NineFocusTest.ExternalNtc30kAdjustment:
                        NeedsDeviceGuiAttention = true;

                        // The external path reads the selected tool file, so ToolFileList must be
                        // non-empty and SelectedToolSnrIndex within its range.
                        var rootToolFile = _xmlHelper.GetToolXml(ToolFileList.ElementAt(SelectedToolSnrIndex));
                        var rootAutoAdjust2 = _adjustmentXmlHelper.CreateAdjustmentXml(NineFocusTest.ExternalNtc30kAdjustment);

                        _xmlHelper.ChangeXmlValue(ref rootAutoAdjust2, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        // The meter calibration values of the tool file are copied into the
                        // adjustment XML.
                        _xmlHelper.ChangeAllCalibMeterValues(rootToolFile, ref rootAutoAdjust2);

                        // The certified resistor values for the 0 °C and 100 °C NTC 30 kΩ
                        // references are each looked up in the tool file and written back under
                        // the same model string.
                        var resistorModel = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref rootAutoAdjust2, resistorModel, _xmlHelper.GetCertResistorValueFromToolFile(rootToolFile, resistorModel));
                        resistorModel = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref rootAutoAdjust2, resistorModel, _xmlHelper.GetCertResistorValueFromToolFile(rootToolFile, resistorModel));
                        rootAutoAdjust2.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.UserMemory, "import.xml",
                            CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusAdjustment(NineFocusTest.ExternalNtc30kAdjustment, NineFocusText.ExternalNtc30k);
                        break;
                }
            }
            catch (Exception exception)
            {
                // Any failure while building, saving, pushing or starting marks the job's item as
                // Failed and clears the running flag. The exception is not rethrown, so the caller
                // sees a normal completion.
                Console.WriteLine(exception);
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed,
                    index == NineFocusTest.InclNtc30kAdjustment ? NineFocusText.InclNtc30k : NineFocusText.ExternalNtc30k, Checklist);
                TestIsRunning = false;
            }
        }

        public bool AreAllMandatoryTestsDone()
        {
            // Returns true without any check, so the view model's CanProceed rests on
            // TestIsRunning and validation errors alone.
            return true;
        }

        private async Task DoNineFocusAdjustment(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;

            // Set before the executor starts, because the state-change handler uses it to pick the
            // item to mark.
            actTestString = textIdentifier;
            // Resets the item to Not Available so an earlier result does not stay visible during
            // the new run.
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);

            // ExecuteMethod runs on a thread-pool thread with newResult set to true. Awaiting
            // covers the whole call, but the checklist result still arrives through the
            // state-change handler.
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }
    }
}
