using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests
{
    /// <summary>
    /// Checklist step of the base unit: runs the device's own function tests (display, touch,
    /// beep, Ethernet, USB, hard keys, digital input, stirrer, pressure sensor) one at a time and
    /// records pass/fail per test; the result XML of each test goes into the report.
    /// </summary>
    public class FunctionTestsActivity : ChecklistReportActivity
    {
        private readonly ICore _core;
        private readonly INineFocusActivityHelper _nineFocusActivityHelper;
        private readonly Dictionary<NineFocusTest, XDocument> _methodResultDictionary = new Dictionary<NineFocusTest, XDocument>();
        private readonly Dictionary<NineFocusTest, XDocument> _usedCertificationToolData = new Dictionary<NineFocusTest, XDocument>();
        private ChecklistItem[] _items;
        private bool _testIsRunning;

        /// <summary>
        /// Checklist text of the running test; the executor callback writes the result there.
        /// </summary>
        private string _actTestString = "";

        public IMethodExecutor MethodExecutor;

        public FunctionTestsActivity(IRecordService recordService, IMethodExecutor methodExecutor, ICore core, INineFocusActivityHelper nineFocusActivityHelper)
            : base(ChecklistActivityState.AwaitingStart, recordService)
        {
            MethodExecutor = methodExecutor;
            _core = core;
            _nineFocusActivityHelper = nineFocusActivityHelper;
        }

        public override string Name => NineFocusText.BaseUnitTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public bool NeedsDeviceGuiAttention { get; set; }

        public bool TestIsRunning
        {
            get => _testIsRunning;
            set
            {
                _testIsRunning = value;
                RaisePropertyChanged(nameof(TestIsRunning));
            }
        }

        public override bool HasUnsavedData => State == ChecklistActivityState.Started && (Remark.Length > 0 || Checklist.Any(item => item.Options.Any(option => option.IsChecked))) || State == ChecklistActivityState.ReadyToFinish;

        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption {Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption {Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable, IsChecked = true}
            };
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Without a connected device the step completes at once.
            if (_core.CoreState != CoreState.Connected)
            {
                RaiseCompleted();
                return;
            }

            if (!IsPartOfAWorkflow)
            {
                State = ChecklistActivityState.Started;
            }

            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override void OnDeactivate()
        {
            MethodExecutor.Cancel();
            base.OnDeactivate();
        }

        protected override async Task OnCancelAsync()
        {
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
            await base.OnCancelAsync();
        }

        /// <summary>
        /// Inside a workflow every test but the pressure sensor (an optional accessory) is
        /// mandatory; the item texts are the identifiers SetResult looks up.
        /// </summary>
        protected override void OnReset()
        {
            string group = IsPartOfAWorkflow ? "NineFocus:Mandatory" : "NineFocus:Optional";
            _items = new[]
            {
                new ChecklistItem("A)", NineFocusText.DisplayColorTest, group, CreateOptions()),
                new ChecklistItem("B)", NineFocusText.DisplayTouchTest, group, CreateOptions()),
                new ChecklistItem("C)", NineFocusText.BeepTest, group, CreateOptions()),
                new ChecklistItem("D)", NineFocusText.EthernetTest, group, CreateOptions()),
                new ChecklistItem("E)", NineFocusText.UsbTest, group, CreateOptions()),
                new ChecklistItem("F)", NineFocusText.HardKeysTest, group, CreateOptions()),
                new ChecklistItem("G)", NineFocusText.DigitalInputTest, group, CreateOptions()),
                new ChecklistItem("H)", NineFocusText.StirrerTest, group, CreateOptions()),
                new ChecklistItem("I)", NineFocusText.PressureSensorTest, "NineFocus:Optional", CreateOptions())
            };
            base.OnReset();
        }

        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            _nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
        }

        public bool AreAllMandatoryTestsDone()
        {
            if (!IsPartOfAWorkflow)
            {
                return true;
            }

            return Checklist
                .Where(item => item.Identifier != NineFocusText.PressureSensorTest)
                .All(item => _nineFocusActivityHelper.GetResult(item.Identifier, Checklist) != ExecutorResult.NotAvailable);
        }

        /// <summary>
        /// Entry point of the view model's test buttons; every test needs the technician at the
        /// device.
        /// </summary>
        public async Task StartFunctionTestJob(NineFocusTest test)
        {
            try
            {
                TestIsRunning = true;
                NeedsDeviceGuiAttention = true;
                _usedCertificationToolData[test] = null;
                await DoNineFocusJob(test, GetTestText(test));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        protected override void AddMoreActivityResultData(ref BinSection BinEntry)
        {
            NineFocusActivityReportHelper.AddModulTypeToBinEntry(ModuleType.NineFocus, ref BinEntry);
            NineFocusActivityReportHelper.AddMethodResultsToBinEntry(this, ref BinEntry, _methodResultDictionary);
            NineFocusActivityReportHelper.AddMethodResultToolDataToBinEntry(this, ref BinEntry, _usedCertificationToolData);
        }

        private static string GetTestText(NineFocusTest test)
        {
            switch (test)
            {
                case NineFocusTest.DisplayColorTest: return NineFocusText.DisplayColorTest;
                case NineFocusTest.DisplayTouchTest: return NineFocusText.DisplayTouchTest;
                case NineFocusTest.BeepTest: return NineFocusText.BeepTest;
                case NineFocusTest.EthernetTest: return NineFocusText.EthernetTest;
                case NineFocusTest.UsbTest: return NineFocusText.UsbTest;
                case NineFocusTest.HardKeysTest: return NineFocusText.HardKeysTest;
                case NineFocusTest.DigitalInputTest: return NineFocusText.DigitalInputTest;
                case NineFocusTest.StirrerTest: return NineFocusText.StirrerTest;
                case NineFocusTest.PressureSensorTest: return NineFocusText.PressureSensorTest;
                default: throw new ArgumentOutOfRangeException(nameof(test));
            }
        }

        private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MethodExecutor.MethodExecutorState)) return;
            if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
            {
                TestIsRunning = false;
            }
            if (MethodExecutor.MethodExecutorState is MethodExecutorState.MethodFinishedState or MethodExecutorState.ExecuteMethodErrorState)
            {
                _nineFocusActivityHelper.SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, _actTestString, Checklist);
                if (MethodExecutor.ResultXml != null)
                {
                    _methodResultDictionary[MethodExecutor.TestType] = MethodExecutor.ResultXml;
                }
                TestIsRunning = false;
            }
        }

        private async Task DoNineFocusJob(NineFocusTest actJob, string textIdentifier)
        {
            TestIsRunning = true;
            _actTestString = textIdentifier;
            // Back to N/A first, so an earlier result does not stay visible while the run is
            // pending.
            _nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
            await Task.Run(async () =>
            {
                await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
            });
        }
    }
}
