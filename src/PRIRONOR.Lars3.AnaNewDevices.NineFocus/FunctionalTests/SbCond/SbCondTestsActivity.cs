/*
 * Runs two device function tests, conductivity and NTC 30 kΩ, on a connected SbDesCond module as a
 * checklist activity. Initialization lists the connected modules by channel and serial number and
 * scans the config data folder for meter and ISFET tool files, and the selected indices then pick
 * a module and a tool file. StartJob fills a function-test XML with the module serial number and
 * the selected tool file's calibration and certified resistor values, saves it as import.xml,
 * pushes it to device storage and runs the test through the method executor. Executor state
 * changes, observed from activation until cancel, write Passed or Failed to the checklist item of
 * the running test and clear TestIsRunning.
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

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.SbCond
{
    /// <summary>
    /// OnReset builds the checklist items labelled with NineFocusText.Conductivity and
    /// NineFocusText.Ntc30k, and the same two texts are what StartJob, DoNineFocusJob and the
    /// executor handler pass to SetResult together with Checklist.
    /// </summary>
    public class SbCondTestsActivity : ChecklistActivity
    {
        private INineFocusActivityHelper _nineFocusActivityHelper;
        private readonly ICore _core;
        public IMethodExecutor MethodExecutor;
        private FunctionTestsXmlHelper _functionTestsXmlHelper;
        private readonly IDeviceCommunication _deviceCommunication;
        private XmlHelper _xmlHelper;
        /// <summary>
        /// Stays null when the module manager is null or returns null; CreateRecord receives it
        /// unchanged.
        /// </summary>
        private List<INineFocusModuleDefinition> _foundModules;
        private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
        /// <summary>
        /// Indexes both ModuleList and _serialNumbers, which are filled in the same loop, so one
        /// position names the same module in each.
        /// </summary>
        private int _selectedModuleIndex;
        /// <summary>
        /// Display labels, one per tool file, in the same order as the matching file list so one
        /// selection index serves both.
        /// </summary>
        public List<string> MeterToolFilesSnrList { get; set; } = new List<string>();
        public List<string> IsfetToolFilesSnrList { get; set; } = new List<string>();

        public override string Name => NineFocusText.SbCondTestTitle;
        /// <summary>
        /// Set by DoNineFocusJob before execution and read by the executor handler to know which
        /// checklist item gets the final result.
        /// </summary>
        private string actTestString = "";

        private ChecklistItem[] _items;

        public override IEnumerable<IChecklistItem> Checklist => _items;
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();
        public bool NeedsDeviceGuiAttention { get; set; }

        #region Tool files

        /// <summary>
        /// Full paths from Directory.GetFiles; replaced as a whole by CreateMeterToolFileList.
        /// </summary>
        private List<string> MeterToolFileList = new List<string>();
        private List<string> IsfetToolFileList = new List<string>();
        /// <summary>
        /// True only with at least one file of each kind, e.g. two meter files and no ISFET file
        /// gives false.
        /// </summary>
        public bool HasAllToolFiles
        {
            get { return IsfetToolFileList.Count > 0 && MeterToolFileList.Count > 0; }
        }


        #endregion

        #region Module

        private List<string> _serialNumbers = new List<string>();
        private ObservableCollection<string> moduleList = new ObservableCollection<string>();



        #endregion

        public SbCondTestsActivity(IRecordService recordService, IMethodExecutor methodExecutor, ICore core,
            INineFocusActivityHelper nineFocusActivityHelper, XmlHelper xmlHelper,
            FunctionTestsXmlHelper functionTestsXmlHelper, IDeviceCommunication deviceCommunication,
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

        /// <summary>
        /// If the core is not connected, the activity completes at once and never subscribes to the
        /// executor or runs base activation.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }
            // Inside a workflow the state is left for the workflow to drive; standalone it moves
            // straight to Started.
            if (!IsPartOfAWorkflow)
            {
                State = ChecklistActivityState.Started;
            }
            // Subscribed here and removed in OnCancelAsync; this handler is where test results
            // reach the checklist.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The null-conditional call means a missing manager leaves _foundModules null and
            // ModuleList empty rather than throwing.
            _foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.SbDesCond);
            if (_foundModules != null)
            {
                foreach (var modu in _foundModules)
                {
                    // Each entry joins the localized channel and serial number labels with the
                    // module's values, separated by four spaces.
                    ModuleList.Add(NineFocusText.Channel + ": " + modu.ModuleChannel + "    " + NineFocusText.SNR +
                                   ": " + modu.ModuleSerialNumber);
                    _serialNumbers.Add(modu.ModuleSerialNumber);
                }
            }
            // These assignments go through the setters, so they throw ServiceToolFileMissing if
            // the state is no longer AwaitingStart, the activity is standalone and the matching
            // tool file list is still empty; the lists are rescanned only on the next two lines.
            SelectedModuleIndex = 0;
            SelectedMeterToolSnrIndex = 0;
            SelectedIsfetToolSnrIndex = 0;
            SelectedMeterTool2SnrIndex = 0;
            // Files are matched by a substring of their file name, not by extension.
            CreateMeterToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");
            CreateIsfetToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_cond_ISFET");

            await base.OnInitializeAsync(cancellationToken);
        }

        #region TestIsRunning

        private bool testIsRunning;

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool TestIsRunning
        {
            get { return testIsRunning; }
            set
            {
                testIsRunning = value;
                RaisePropertyChanged(nameof(TestIsRunning));
            }
        }

        #endregion

        #region ModuleList

        public ObservableCollection<string> ModuleList
        {
            get => moduleList;
            set
            {
                moduleList = value;
                RaisePropertyChanged(nameof(ModuleList));
            }
        }

        #endregion

        #region SelectedModuleIndex

        /// <summary>
        /// No range check; an out-of-range value surfaces in StartJob's ElementAt call, whose catch
        /// marks the test Failed.
        /// </summary>
        public int SelectedModuleIndex
        {
            get => _selectedModuleIndex;
            set
            {
                _selectedModuleIndex = value;
                RaisePropertyChanged(nameof(SelectedModuleIndex));
            }
        }

        #endregion

        #region  SelectedMeterToolSnrIndex

        private int _selectedMeterToolSnrIndex;

        public int SelectedMeterToolSnrIndex
        {
            get => _selectedMeterToolSnrIndex;
            set
            {
                // For example, standalone after start with zero meter files, assigning any value,
                // even 0, throws with the localized message; inside a workflow the value is stored
                // anyway.
                if (State != ChecklistActivityState.AwaitingStart &&
                    MeterToolFileList.Count < 1 &&
                    !IsPartOfAWorkflow)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }
                _selectedMeterToolSnrIndex = value;
                RaisePropertyChanged(nameof(SelectedMeterToolSnrIndex));
            }
        }

        #endregion

        #region SelectedMeterTool2SnrIndex

        private int _selectedMeterTool2SnrIndex;
        public int SelectedMeterTool2SnrIndex
        {
            get => _selectedMeterTool2SnrIndex;
            set
            {
                // Guarded by the meter file list, the same check as SelectedMeterToolSnrIndex.
                if (State != ChecklistActivityState.AwaitingStart &&
                    MeterToolFileList.Count < 1 &&
                    !IsPartOfAWorkflow)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }
                _selectedMeterTool2SnrIndex = value;
                RaisePropertyChanged(nameof(SelectedMeterTool2SnrIndex));
            }
        }

        #endregion

        #region  SelectedIsfetToolSnrIndex

        private int _selectedIsfetToolSnrIndex;

        public int SelectedIsfetToolSnrIndex
        {
            get => _selectedIsfetToolSnrIndex;
            set
            {
                // Same guard as the meter indices but against the ISFET file list.
                if (State != ChecklistActivityState.AwaitingStart &&
                    IsfetToolFileList.Count < 1 &&
                    !IsPartOfAWorkflow)
                {
                    throw new ArgumentException(NineFocusText.ServiceToolFileMissing);
                }
                _selectedIsfetToolSnrIndex = value;
                RaisePropertyChanged(nameof(SelectedIsfetToolSnrIndex));
            }
        }

        #endregion

        /// <summary>
        /// Two remarks reach the record: the user's Remark property and a generated title remark;
        /// the selected module index tells the helper which module the record is for.
        /// </summary>
        protected override void CreateRecord()
        {
            var remark = NineFocusText.FunctionTest + " " + NineFocusText.SbCondTestTitle;
            _nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules, _serialNumbers,
                SelectedModuleIndex, Remark, remark);
        }

        /// <summary>
        /// Builds a new array on every call, so each checklist item and each read of
        /// ChecklistOptions gets its own option objects and checking one item's option does not
        /// touch another; NA starts checked.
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

        /// <summary>
        /// The running method is cancelled before the base deactivation runs.
        /// </summary>
        protected override void OnDeactivate()
        {
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }


        #region HasUnsavedData

        public override bool HasUnsavedData
        {
            get
            {
                // Because each item's NA option is created checked, in the Started state a freshly
                // reset checklist already counts as unsaved data.
                if (State == ChecklistActivityState.Started &&
                    (Remark.Length > 0
                     || Checklist.Any(item => item.Options.Any(option => option.IsChecked))))
                {
                    return true;
                }
                // ReadyToFinish always reports unsaved data; every other state without the Started
                // conditions reports none.
                return State == ChecklistActivityState.ReadyToFinish;
            }
        }

        #endregion

        #region OnCancel

        protected override async Task OnCancelAsync()
        {
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        #endregion

        #region MethodExecutorOnPropertyChanged

        /// <summary>
        /// Only the "MethodExecutorState" property is handled, matched by its literal name.
        /// </summary>
        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MethodExecutorState")
            {
                // A cancelled run just clears the running flag and leaves the item's result as
                // DoNineFocusJob set it.
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState ||
                    MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
                {
                    // Any result other than Passed, including NotAvailable, is written as Failed,
                    // and an execution error is treated the same way as a normal finish.
                    _nineFocusActivityHelper.SetResult(
                       MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed,
                        actTestString, Checklist);
                    TestIsRunning = false;

                }
            }
        }

        #endregion

        protected override void OnReset()
        {
            string optional = "NineFocus:Optional";
            // Items must exist before base.OnReset runs, since Checklist returns this array.
            _items = new[]
            {
                new ChecklistItem("A)", NineFocusText.Conductivity, optional, CreateOptions()),
                new ChecklistItem("B)", NineFocusText.Ntc30k, optional, CreateOptions())
            };

            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        private void CreateMeterToolFileList(string path, string containsString)
        {
            // Replaces the list on each call, keeping only names that contain the given substring.
            MeterToolFileList = Directory.GetFiles(path).Where(file =>
                Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (string toolFile in MeterToolFileList)
            {
                // The label cuts the full path at its first underscore and keeps the file name
                // part: "C:\cfg\12345_calibkit_meter.xml" gives "C:\cfg\12345", then "12345",
                // shown as "Meter SNR: 12345". Every matched name contains the search string's
                // underscore, so IndexOf never returns -1.
                MeterToolFilesSnrList.Add("Meter SNR: " +
                                          Path.GetFileName(
                                              toolFile.Substring(0, toolFile.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        private void CreateIsfetToolFileList(string path, string containsString)
        {
            IsfetToolFileList = Directory.GetFiles(path).Where(file =>
                Path.GetFileName(file).Contains(containsString)).ToList();
            foreach (string toolFile in IsfetToolFileList)
            {
                // Same label derivation as the meter list, e.g. "12345_calibkit_cond_ISFET.xml"
                // gives "ISFET SNR: 12345".
                IsfetToolFilesSnrList.Add("ISFET SNR: " +
                                          Path.GetFileName(
                                              toolFile.Substring(0, toolFile.IndexOf("_", StringComparison.Ordinal))));
            }
        }

        /// <summary>
        /// Any exception in building, saving, pushing or running the test is logged and turns into
        /// a Failed result on that test's checklist item.
        /// </summary>
        public async Task StartJob(NineFocusTest index)
        {
            try
            {
                TestIsRunning = true;
                switch (index)
                {
                    case NineFocusTest.SbDesConductivityFunctionTest:
                        NeedsDeviceGuiAttention = true;
                        // The template is filled in order: module serial number, all ISFET
                        // calibration values from the tool file, then one certified value per
                        // conductivity resistor.
                        XDocument functionTestXml = _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.SbDesConductivityFunctionTest);
                        XDocument toolXml = _xmlHelper.GetToolXml(IsfetToolFileList.ElementAt(SelectedIsfetToolSnrIndex));
                        _xmlHelper.ChangeXmlValue(ref functionTestXml, "param", "snr",
                            _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibIsfetValues(toolXml, ref functionTestXml);
                        // Each string is the key used both to read the certified value from the
                        // tool file and to locate the entry to overwrite in the function-test XML.
                        var actualServiceToolString = "Conductivity 10 Ω";
                        _xmlHelper.ChangeResistorCertValues(ref functionTestXml, actualServiceToolString,
                            _xmlHelper.GetCertResistorValueFromToolFile(toolXml, actualServiceToolString));
                        actualServiceToolString = "Conductivity 150 Ω";
                        _xmlHelper.ChangeResistorCertValues(ref functionTestXml, actualServiceToolString,
                            _xmlHelper.GetCertResistorValueFromToolFile(toolXml, actualServiceToolString));
                        actualServiceToolString = "Conductivity 1.5 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref functionTestXml, actualServiceToolString,
                            _xmlHelper.GetCertResistorValueFromToolFile(toolXml, actualServiceToolString));
                        // The tool file may spell this resistor with a decimal comma; when that
                        // lookup does not return an empty string, its value overwrites the one
                        // just written under the decimal-point key, which actualServiceToolString
                        // still holds.
                        if (_xmlHelper.GetCertResistorValueFromToolFile(toolXml, "Conductivity 1,5 kΩ")?.Length != 0)
                        {
                            _xmlHelper.ChangeResistorCertValues(ref functionTestXml, actualServiceToolString,
                                _xmlHelper.GetCertResistorValueFromToolFile(toolXml, "Conductivity 1,5 kΩ"));
                        }
                        actualServiceToolString = "Conductivity 15 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref functionTestXml, actualServiceToolString,
                            _xmlHelper.GetCertResistorValueFromToolFile(toolXml, actualServiceToolString));
                        actualServiceToolString = "Conductivity 150 kΩ";
                        _xmlHelper.ChangeResistorCertValues(ref functionTestXml, actualServiceToolString,
                            _xmlHelper.GetCertResistorValueFromToolFile(toolXml, actualServiceToolString));
                        actualServiceToolString = "Conductivity 1 MΩ";
                        _xmlHelper.ChangeResistorCertValues(ref functionTestXml, actualServiceToolString,
                            _xmlHelper.GetCertResistorValueFromToolFile(toolXml, actualServiceToolString));
                        // Both tests write the same file name, so each run overwrites the previous
                        // import file.
                        functionTestXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");

                        // The push is awaited, so the file is on device storage before the method
                        // is executed.
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, ServiceInterface.DeviceFileSystem.Storage, "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusJob(NineFocusTest.SbDesConductivityFunctionTest,
                            NineFocusText.Conductivity);
                        break;
                    case NineFocusTest.SbDesCondNtc30kFunctionTest:
                        NeedsDeviceGuiAttention = true;
                        // The NTC test reads the meter tool file instead of the ISFET one and
                        // fills five temperature points.
                        XDocument meterToolXml = _xmlHelper.GetToolXml(MeterToolFileList.ElementAt(SelectedMeterToolSnrIndex));
                        XDocument ntc30KFunctionTestXml = _functionTestsXmlHelper.CreateFunctionTestXml(NineFocusTest.SbDesCondNtc30kFunctionTest);
                        _xmlHelper.ChangeXmlValue(ref ntc30KFunctionTestXml, "param", "snr", _serialNumbers.ElementAt(SelectedModuleIndex));
                        _xmlHelper.ChangeAllCalibMeterValues(meterToolXml, ref ntc30KFunctionTestXml);
                        // This reuses the variable declared in the conductivity case, since a
                        // switch block shares one scope; it is assigned here before use.
                        actualServiceToolString = "NTC 30 kΩ, 0 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntc30KFunctionTestXml, actualServiceToolString,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolXml, actualServiceToolString));
                        actualServiceToolString = "NTC 30 kΩ, 25 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntc30KFunctionTestXml, actualServiceToolString,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolXml, actualServiceToolString));
                        actualServiceToolString = "NTC 30 kΩ, 50 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntc30KFunctionTestXml, actualServiceToolString,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolXml, actualServiceToolString));
                        actualServiceToolString = "NTC 30 kΩ, 75 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntc30KFunctionTestXml, actualServiceToolString,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolXml, actualServiceToolString));
                        actualServiceToolString = "NTC 30 kΩ, 100 °C";
                        _xmlHelper.ChangeResistorCertValues(ref ntc30KFunctionTestXml, actualServiceToolString,
                            _xmlHelper.GetCertResistorValueFromToolFile(meterToolXml, actualServiceToolString));
                        ntc30KFunctionTestXml.Save(CommonBaseConstants.StdTempPath + "\\import.xml");
                        await _deviceCommunication.PushFile(CancellationTokenSource.Token, ServiceInterface.DeviceFileSystem.Storage, "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");
                        await DoNineFocusJob(NineFocusTest.SbDesCondNtc30kFunctionTest, NineFocusText.Ntc30k);
                        break;
                }
            }
            catch (Exception e)
            {
                // The exception is only written to the console; the user sees the Failed result.
                Console.WriteLine(e);
                // Any test other than conductivity is reported against the NTC 30 kΩ item.
                _nineFocusActivityHelper.SetResult(ExecutorResult.Failed,
                    index == NineFocusTest.SbDesConductivityFunctionTest ? NineFocusText.Conductivity : NineFocusText.Ntc30k, Checklist);
                TestIsRunning = false;
            }
        }

        /// <summary>
        /// Returns true without checking the checklist; both items are created with the optional
        /// label in OnReset.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            return true;
        }

        /// <summary>
        /// actTestString is set before execution so the executor handler marks the right item, and
        /// the item is reset to NotAvailable until a result arrives.
        /// </summary>
        private async Task DoNineFocusJob(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            actTestString = textIdentifier;
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            // The execution runs on the thread pool and is awaited, but the pass or fail result
            // arrives through the executor's PropertyChanged event, not through this call.
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }

    }

}
