using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Checklist.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    /// <summary>
    /// The tests of one module: each test of the list is copied for the module, with its own
    /// options and, where the module manager has any, the settings the test sends to the device.
    /// The options of one test act as a group: checking one unchecks the others.
    /// </summary>
    public abstract class ChecklistTestBase : ObservableObject, IChecklistTest
    {
        private readonly ITestList _testList;
        private readonly IChecklistItems _manualChecklist;
        private readonly IAquariusBaseModuleManager _moduleManager;
        private readonly int _moduleNumber;
        private List<IChecklistTestItem> _checklist = new List<IChecklistTestItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistTestBase"/> class.
        /// </summary>
        /// <param name="testList">The tests to run.</param>
        /// <param name="manualChecklist">Items the technician checks by hand; may be null.</param>
        /// <param name="moduleManager">Hands out the test settings of the module; may be null.</param>
        /// <param name="moduleData">The module the tests run on.</param>
        /// <param name="moduleNumber">The number of the module (1-based).</param>
        /// <param name="isExpanded">Whether the module is shown expanded.</param>
        protected ChecklistTestBase(ITestList testList, IChecklistItems manualChecklist, IAquariusBaseModuleManager moduleManager,
            IModuleData moduleData, int moduleNumber = 1, bool isExpanded = false)
        {
            _testList = testList;
            _manualChecklist = manualChecklist;
            _moduleManager = moduleManager;
            _moduleNumber = moduleNumber;
            ModuleData = moduleData;
            IsExpanded = isExpanded;
        }

        /// <inheritdoc/>
        public IEnumerable<IChecklistTestItem> Checklist
        {
            get { return _checklist; }
        }

        /// <inheritdoc/>
        public IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return _testList.CreateOptions(); }
        }

        /// <summary>
        /// Gets the module name and serial number; empty when the module has neither.
        /// </summary>
        public string Name
        {
            get { return ModuleData == null ? string.Empty : (ModuleData.Name + " " + ModuleData.SerialNumber).Trim(); }
        }

        /// <inheritdoc/>
        public bool HasManualChecklist
        {
            get { return ManualChecklist != null; }
        }

        /// <inheritdoc/>
        public ISingleModuleChecklist ManualChecklist { get; private set; }

        /// <inheritdoc/>
        public bool IsExpanded { get; }

        /// <inheritdoc/>
        public IModuleData ModuleData { get; }

        /// <summary>
        /// Gets whether a test has run (passed or failed) or a manual item is checked.
        /// </summary>
        public bool HasUnsavedData
        {
            get { return _checklist.Any(HasRun) || (HasManualChecklist && ManualChecklist.HasUnsavedData); }
        }

        /// <summary>
        /// Gets whether every mandatory test has run and the manual checklist is answered.
        /// </summary>
        public bool CanFinish
        {
            get { return _checklist.Where(item => item.IsMandatory).All(HasRun) && (!HasManualChecklist || ManualChecklist.CanFinish); }
        }

        /// <summary>
        /// Copies the tests of the list for this module and builds the manual checklist.
        /// </summary>
        public virtual Task InitializeAsync(CancellationToken cancellationToken)
        {
            var checklist = new List<IChecklistTestItem>();
            foreach (IChecklistTestItem item in _testList.TestList ?? Enumerable.Empty<IChecklistTestItem>())
            {
                var options = item.Options.Select(CopyOption).ToArray();
                var identifier = _moduleNumber + "." + item.Identifier;
                var serialNumber = ModuleData == null ? string.Empty : ModuleData.SerialNumber;
                IModuleTestSettings settings = _moduleManager == null ? null : _moduleManager.GetModuleTestSettings(item.TestType, serialNumber);
                IChecklistTestItem moduleItem = settings != null
                    ? new ChecklistTestItemWithSettings(identifier, item, options, settings, item.IsMandatory, ModuleData)
                    : new ChecklistTestItem(identifier, item, options, item.IsMandatory, ModuleData);
                foreach (var option in options)
                {
                    option.PropertyChanged += Option_PropertyChanged;
                }
                moduleItem.PropertyChanged += Item_PropertyChanged;
                checklist.Add(moduleItem);
            }
            _checklist = checklist;

            if (_manualChecklist != null)
            {
                ManualChecklist = new SingleModuleChecklist("ManualChecklist" + _moduleNumber, _manualChecklist, ModuleData, _manualChecklist.TitleNameKey);
                ManualChecklist.PropertyChanged += Item_PropertyChanged;
            }
            RaisePropertyChanged(nameof(Checklist));
            return Task.FromResult(0);
        }

        /// <summary>
        /// Sets every test back to "not performed" and clears the manual checklist.
        /// </summary>
        public void Reset()
        {
            foreach (var item in _checklist)
            {
                item.ResetTest();
            }
            if (HasManualChecklist)
            {
                ManualChecklist.Reset();
            }
        }

        /// <summary>
        /// Failed when a test or the manual checklist failed; NotAvailable when no test has run and
        /// no manual item is answered; Passed otherwise.
        /// </summary>
        public ExecutorResult GetExecutorResult()
        {
            var results = _checklist.Select(item => item.Result).ToList();
            var manualResult = HasManualChecklist && ManualChecklist.HasUnsavedData ? ManualChecklist.GetExecutorResult() : ExecutorResult.NotAvailable;
            if (results.Contains(ExecutorResult.Failed) || manualResult == ExecutorResult.Failed)
            {
                return ExecutorResult.Failed;
            }
            if (results.All(result => result == ExecutorResult.NotAvailable) && manualResult == ExecutorResult.NotAvailable)
            {
                return ExecutorResult.NotAvailable;
            }
            return ExecutorResult.Passed;
        }

        private static bool HasRun(IChecklistTestItem item)
        {
            return item.Result == ExecutorResult.Passed || item.Result == ExecutorResult.Failed;
        }

        private static IChecklistItemOption CopyOption(IChecklistItemOption option)
        {
            return new AquariusChecklistItemOption
            {
                Name = option.Name,
                NameKey = option.NameKey,
                RelatedResult = option.RelatedResult,
                IsChecked = option.IsChecked
            };
        }

        private void Option_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var option = sender as IChecklistItemOption;
            if (option != null && option.IsChecked)
            {
                ChecklistEvaluation.UncheckOtherOptions(_checklist, option);
            }
            RaisePropertyChanged(nameof(CanFinish));
            RaisePropertyChanged(nameof(HasUnsavedData));
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(CanFinish));
        }
    }
}
