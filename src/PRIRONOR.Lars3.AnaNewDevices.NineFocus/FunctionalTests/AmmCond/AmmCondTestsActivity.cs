/*
 * Runs function tests for connected AmmCond modules as a checklist activity. On initialization it
 * lists the connected modules and scans the config folder for meter and ISFET tool files; on reset
 * it builds the checklist items. StartJob builds a test XML for the chosen test and patches in the
 * module's channel or serial number plus certified values from the selected tool file. It then
 * saves the XML as a temporary import file, pushes it to the device's data flash and runs the
 * method executor. The outcome arrives when the executor's state changes, and is written as Passed
 * or Failed into the checklist item named by actTestString.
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
using System.Runtime.CompilerServices;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.AmmCond
{
    public class AmmCondTestsActivity : ChecklistActivity
    {
        #region Dependency Injection 

        private INineFocusActivityHelper _nineFocusActivityHelper;
        public IMethodExecutor MethodExecutor;
        private FunctionTestsXmlHelper _functionTestsXmlHelper;
        private bool testIsRunning;
        private readonly IDeviceCommunication _deviceCommunication;
        private XmlHelper _xmlHelper;
        /// <summary>
        /// Modules of type AmmCond reported as connected at initialization; stays null if the
        /// module manager is null or returns null, and the module lists then stay empty.
        /// </summary>
        private List<INineFocusModuleDefinition> _foundModules;
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        /// <summary>
        /// Checklist items rebuilt by OnReset; Checklist returns this array directly, so it is null
        /// until the first reset.
        /// </summary>
        private ChecklistItem[] _items;
        private readonly ICore _core;

        #endregion


        private int _selectedModuleIndex;
        private int _selectedMeterToolSnrIndex;
        private int _selectedMeterTool2SnrIndex;
        private int _selectedIsfetToolSnrIndex;
        /// <summary>
        /// Checklist text of the test currently executing, set by DoNineFocusJob and read when the
        /// executor finishes so the result lands on the matching item.
        /// </summary>
        private string actTestString = "";

        /// <summary>
        /// Display labels, one per entry of MeterToolFileList and in the same order; both meter
        /// selection indexes point into these two lists at once.
        /// </summary>
        public List<string> MeterToolFilesSnrList { get; set; } = new List<string>();
        private List<string> MeterToolFileList = new List<string>();

        public List<string> IsfetToolFilesSnrList { get; set; } = new List<string>();
        private List<string> IsfetToolFileList = new List<string>();

        /// <summary>
        /// Filled together with _serialNumbers and ModuleList, one entry per found module, so
        /// SelectedModuleIndex addresses the same module in all three.
        /// </summary>
        private readonly List<int> _channels = new List<int>();
        private readonly List<string> _serialNumbers = new List<string>();

        private ObservableCollection<string> moduleList = new ObservableCollection<string>();


        public AmmCondTestsActivity(IRecordService recordService, 
                                    IMethodExecutor methodExecutor, 
                                    ICore core,
                                    INineFocusActivityHelper nineFocusActivityHelper, 
                                    FunctionTestsXmlHelper functionTestsXmlHelper, 
                                    XmlHelper xmlHelper, 
                                    IDeviceCommunication deviceCommunication, 
                                    INineFocusBaseModuleManager nineFocusBaseModuleManager)
            : base (ChecklistActivityState.AwaitingStart, recordService)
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
            // Without a connected core the activity completes at once, before any state change or
            // executor subscription.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            // Inside a workflow the state is left for the workflow to manage.
            if (!IsPartOfAWorkflow)
                State = ChecklistActivityState.Started;

            // This subscription is how test results reach the checklist; OnCancelAsync removes it
            // again.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;
            await base.OnActivatedAsync(cancellationToken);
        }


        #region >< Activity Infos

        public bool NeedsDeviceGuiAttention { get; set; }

        public override string Name => NineFocusText.AmmCondTestTitle;
        /// <summary>
        /// True only when the config folder scan found at least one meter file and at least one
        /// ISFET file.
        /// </summary>
        public bool HasAllToolFiles => IsfetToolFileList.Count > 0 && MeterToolFileList.Count > 0;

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


        public int SelectedModuleIndex
        {
            get => _selectedModuleIndex;
            set
            {
                _selectedModuleIndex = value;
                RaisePropertyChanged();
            }
        }

        public int SelectedMeterToolSnrIndex
        {
            get => _selectedMeterToolSnrIndex;
            set
            {
                // Once the activity has left AwaitingStart, setting an index throws when no meter
                // tool file was found, except within a workflow; while AwaitingStart any value is
                // accepted.
                if (State != ChecklistActivityState.AwaitingStart && MeterToolFileList.Count < 1 && !IsPartOfAWorkflow)
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);

                _selectedMeterToolSnrIndex = value;
                RaisePropertyChanged();
            }
        }

        public int SelectedMeterTool2SnrIndex
        {
            get => _selectedMeterTool2SnrIndex;
            set
            {
                if (State != ChecklistActivityState.AwaitingStart && MeterToolFileList.Count < 1 && !IsPartOfAWorkflow)
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);

                _selectedMeterTool2SnrIndex = value;
                RaisePropertyChanged();
            }
        }
        public int SelectedIsfetToolSnrIndex
        {
            get => _selectedIsfetToolSnrIndex;
            set
            {
                // Same rule as the meter indexes, checked against the ISFET file list.
                if (State != ChecklistActivityState.AwaitingStart && IsfetToolFileList.Count < 1 && !IsPartOfAWorkflow)
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);

                _selectedIsfetToolSnrIndex = value;
                RaisePropertyChanged();
            }
        }



        protected override void CreateRecord()
        {
            // The record title joins the function-test label and this activity's title with a
            // space.
            var testName = NineFocusText.FunctionTest + " " + NineFocusText.AmmCondTestTitle;

            // The record is built from the found modules and serial numbers with the current
            // module index, so it reflects the module selected when the record is created.
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules, _serialNumbers,
                SelectedModuleIndex, Remark, testName);
        }

        #endregion //Activity Infos


        public override IEnumerable<IChecklistItem> Checklist => _items;
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();
        /// <summary>
        /// Builds a new option set on every call, so each checklist item and each read of
        /// ChecklistOptions gets its own instances; the NA option starts checked, which is an
        /// item's state before any result is set.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption {Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption
                    {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable, IsChecked = true},
            };
        }
        #region >< ViewModel Command Events 

        protected override void OnDeactivate()
        {
            // Stops any running executor method when the activity is left.
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }



        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
             // The null-conditional call makes a missing module manager yield null, leaving no
             // modules listed.
             _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.AmmCond);

            if (_foundModules != null)
            {
                foreach (var nineFocusModule in _foundModules)
                {
                    // Example: a module on channel 3 with serial 1234 appears as the localized
                    // channel label, ": 3", four spaces, then the localized SNR label and ":
                    // 1234".
                    ModuleList.Add($"{NineFocusText.Channel}: {nineFocusModule.ModuleChannel}    {NineFocusText.SNR}: {nineFocusModule.ModuleSerialNumber}");
                    _serialNumbers.Add(nineFocusModule.ModuleSerialNumber);
                    _channels.Add(nineFocusModule.ModuleChannel);
                }
            }

            // These setters run before the tool file scans below, so with empty lists they pass
            // only while the state is still AwaitingStart or the activity is part of a workflow;
            // SelectedMeterTool2SnrIndex keeps its default of 0.
            SelectedModuleIndex = 0;
            SelectedMeterToolSnrIndex = 0;
            SelectedIsfetToolSnrIndex = 0;
            
            // Only files whose names contain the given text are taken; the meter and ISFET lists
            // are replaced by the scan result.
            CreateMeterToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");
            CreateIsfetToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_cond_ISFET");
            await base.OnInitializeAsync(cancellationToken);
        }

        public override bool HasUnsavedData
        {
            // Unsaved when started with a remark or any checked option, or when ready to finish.
            // Since CreateOptions checks NA on every item, a started activity with items counts as
            // unsaved even before any test has run.
            get => (State == ChecklistActivityState.Started && 
                    (Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked)))) || 
                   State == ChecklistActivityState.ReadyToFinish;
        }

        protected override async Task OnCancelAsync()
        {
            // Undoes the subscription from OnActivatedAsync so a cancelled activity no longer
            // writes results.
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }


        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only executor state changes matter here; other property notifications are ignored.
            if (e.PropertyName == "MethodExecutorState")
            {
                // A cancelled run only clears the running flag; the item keeps the NotAvailable
                // result set when the job started.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }

                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState ||
                    MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    // Any result other than Passed, including one reached through the error state,
                    // is recorded as Failed against the item named by actTestString.
                    _nineFocusActivityHelper.SetResult(
                        MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, actTestString, Checklist);
                    TestIsRunning = false;
                }
            }
        }

        protected override void OnReset()
        {
            // Resource key passed as each item's optional message.
            var balanceOptionalMsg = "NineFocus:Optional";

            // In a workflow only the stirrer test is listed; standalone, all four tests A) to D).
            // The item descriptions are the same texts that StartJob and DoNineFocusJob pass to
            // SetResult.
            if (IsPartOfAWorkflow)
            {
                _items = new[]
                {
                    new ChecklistItem("A)", NineFocusText.StirrerTest, balanceOptionalMsg, CreateOptions())
                };
            }
            else
            {
                _items = new[]
                {
                    new ChecklistItem("A)", NineFocusText.Conductivity, balanceOptionalMsg, CreateOptions()),

                    new ChecklistItem("B)", NineFocusText.InclNtc30k, balanceOptionalMsg, CreateOptions()),
                    new ChecklistItem("C)", NineFocusText.ExternalNtc30k, balanceOptionalMsg, CreateOptions()),

                    new ChecklistItem("D)", NineFocusText.StirrerTest, balanceOptionalMsg, CreateOptions())
                };
            }
            
            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            // Table formatting is delegated to the helper with the current items.
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        private void CreateMeterToolFileList(string path, string containsString)
        {
            // Directory.GetFiles returns full paths from the top folder only and throws if the
            // folder does not exist; the filter tests just the file name.
            MeterToolFileList = Directory.GetFiles(path).
                Where(file => Path.GetFileName(file).Contains(containsString)).ToList();


            foreach (string file in MeterToolFileList)
            {
                // The serial is the text before the first underscore of the full path, reduced to
                // its file name. Example: "dir\1234_calibkit_meter.xml" is cut to "dir\1234",
                // which yields "Meter SNR: 1234".
                MeterToolFilesSnrList.Add("Meter SNR: " + Path.GetFileName(file.Substring(0, file.IndexOf("_", StringComparison.Ordinal))));
            }
        }


        private void CreateIsfetToolFileList(string path, string containsString)
        {
            IsfetToolFileList = Directory.GetFiles(path).
                Where(file => Path.GetFileName(file).Contains(containsString)).ToList();


            foreach (string file in IsfetToolFileList)
            {
                // Same derivation as for meter files, with the "ISFET SNR: " prefix.
                IsfetToolFilesSnrList.Add("ISFET SNR: " + Path.GetFileName(file.Substring(0, file.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        /// <summary>
        /// Runs one of four function tests; any exception while building, pushing or executing is
        /// caught and recorded as a failed result for that test's checklist item.
        /// </summary>
        public async Task StartJob(NineFocusTest index)
        {
            try
            {
                TestIsRunning = true;

                switch (index)
                {
                    case NineFocusTest.StirrerTest:
                        NeedsDeviceGuiAttention = true;
                        // The stirrer test needs no tool file; only the module's channel is
                        // written into the XML.
                        var xDoc = _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.StirrerTest);

                        // Example: channel 2 sets the channel_id parameter to "2" and its
                        // reflection value to "eChannelId_2".
                        _xmlHelper.ChangeXmlValue(ref xDoc, "param", "channel_id", _channels[SelectedModuleIndex].ToString());
                        _xmlHelper.ChangeReflectionValue(ref xDoc, "channel_id", "eChannelId_" + _channels[SelectedModuleIndex]);

                        // Every test reuses this temporary file name, so each run overwrites the
                        // previous import file before it is pushed to the device as "import.xml".
                        xDoc.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.DataFlash, "import.xml",
                            CommonBaseConstants.StdTempPath + "\\import.xml");
                        // Returns once the executor call has finished; the result itself arrives
                        // through MethodExecutorOnPropertyChanged.
                        await DoNineFocusJob(NineFocusTest.StirrerTest, NineFocusText.StirrerTest);

                        break;
                    case NineFocusTest.ConductivityFunctionTest:
                        NeedsDeviceGuiAttention = true;
                        var zDoc = _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.ConductivityFunctionTest);

                        // Throws if no ISFET tool file exists or the index is out of range. The
                        // catch below records the test as failed.
                        var actToolDoc = _xmlHelper.GetToolXml(IsfetToolFileList.ElementAt(SelectedIsfetToolSnrIndex));

                        // The conductivity test identifies the module by serial number rather than
                        // by channel.
                        _xmlHelper.ChangeXmlValue(ref zDoc, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibIsfetValues(actToolDoc, ref zDoc);

                        // Each label must match an entry in both the tool file and the test XML;
                        // the certified value read from the tool file is written under the same
                        // label.
                        var test = "Conductivity 10 Ω";
                        _xmlHelper.ChangeResistorCertValues(ref zDoc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(actToolDoc, test));

                        test = "Conductivity 150 Ω";
                        _xmlHelper.ChangeResistorCertValues(ref zDoc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(actToolDoc, test));

                        test = "Conductivity 1.5 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref zDoc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(actToolDoc, test));

                        // Tool files may carry the 1.5 kΩ value with a comma. If that lookup
                        // returns non-empty text, or null (null?.Length is null and so not equal
                        // to 0), the value replaces the one just written, because test still holds
                        // the "Conductivity 1.5 kΩ" label.
                        if (_xmlHelper.GetCertResistorValueFromToolFile(actToolDoc, "Conductivity 1,5 kΩ")?.Length != 0)
                        {
                            _xmlHelper.ChangeResistorCertValues(ref zDoc, test,
                                _xmlHelper.GetCertResistorValueFromToolFile(actToolDoc, "Conductivity 1,5 kΩ"));
                        }


                        test = "Conductivity 15 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref zDoc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(actToolDoc, test));

                        test = "Conductivity 150 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref zDoc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(actToolDoc, test));

                        test = "Conductivity 1 MΩ";
                        _xmlHelper.ChangeResistorCertValues(ref zDoc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(actToolDoc, test));

                        zDoc.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.DataFlash, "import.xml",
                            CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusJob(NineFocusTest.ConductivityFunctionTest, NineFocusText.Conductivity);

                        break;
                    case NineFocusTest.InternalNtc30kFunctionTest:
                        NeedsDeviceGuiAttention = true;
                        // The internal NTC test uses the first meter selection; the tool file is
                        // loaded before the test XML, so a bad index fails before anything is
                        // built.
                        var foundMeterToolXml = _xmlHelper.GetToolXml(MeterToolFileList.ElementAt(SelectedMeterToolSnrIndex));
                        var testDoc = _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.InternalNtc30kFunctionTest);

                        _xmlHelper.ChangeXmlValue(ref testDoc, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(foundMeterToolXml, ref testDoc);

                        // Five certified NTC points, 0 to 100 °C in steps of 25 °C, are copied
                        // from the meter tool file.
                        test = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref testDoc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(foundMeterToolXml, test));

                        test = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref testDoc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(foundMeterToolXml, test));

                        test = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref testDoc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(foundMeterToolXml, test));

                        test = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref testDoc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(foundMeterToolXml, test));

                        test = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref testDoc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(foundMeterToolXml, test));

                        testDoc.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.DataFlash, "import.xml",
                            CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusJob(NineFocusTest.InternalNtc30kFunctionTest, NineFocusText.InclNtc30k);

                        break;
                    case NineFocusTest.ExternalNtc30kFunctionTest:
                        NeedsDeviceGuiAttention = true;
                        // The external NTC test has its own meter selection, which can name a
                        // different file from the same meter list; the remaining steps match the
                        // internal test.
                        var foundMeterTool2Xml = _xmlHelper.GetToolXml(MeterToolFileList.ElementAt(SelectedMeterTool2SnrIndex));
                        var test2Doc = _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.ExternalNtc30kFunctionTest);

                        _xmlHelper.ChangeXmlValue(ref test2Doc, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(foundMeterTool2Xml, ref test2Doc);
                        test = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref test2Doc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(foundMeterTool2Xml, test));

                        test = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref test2Doc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(foundMeterTool2Xml, test));

                        test = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref test2Doc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(foundMeterTool2Xml, test));

                        test = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref test2Doc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(foundMeterTool2Xml, test));

                        test = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref test2Doc, test,
                            _xmlHelper.GetCertResistorValueFromToolFile(foundMeterTool2Xml, test));

                        test2Doc.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.DataFlash, "import.xml",
                            CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusJob(NineFocusTest.ExternalNtc30kFunctionTest, NineFocusText.ExternalNtc30k);

                        break;
                }
            }
            catch (Exception e)
            {
                // Maps the test to its checklist text; any value not matched earlier falls through
                // to the external NTC text.
                Console.WriteLine(e);
                var failedTest = index == NineFocusTest.StirrerTest ? NineFocusText.StirrerTest
                    : index == NineFocusTest.ConductivityFunctionTest ? NineFocusText.Conductivity
                    : index == NineFocusTest.InternalNtc30kFunctionTest ? NineFocusText.InclNtc30k : NineFocusText.ExternalNtc30k;
                // A failure is recorded directly here, since the executor may never have reached a
                // state that would report a result.
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed, failedTest, Checklist);
                TestIsRunning = false;
            }
        }

        public bool AreAllMandatoryTestsDone()
        {

            // Returns true regardless of the checklist results.
            return true;
        }

        /// <summary>
        /// Marks the item NotAvailable first, so a previous result is cleared while the run is in
        /// progress.
        /// </summary>
        private async Task DoNineFocusJob(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            // ExecuteMethod runs on a thread-pool task with the activity's cancellation token; its
            // outcome is taken from the executor's state change, not from this await.
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }

        #endregion //ViewModel Command Events
    }
}
