/*
 * Base workflow for calibration activities: it loads the calibration-tool and balance data, checks
 * that every tool type the subclass requires is present, lets the user pick tools, saves them and
 * then runs one calibration checklist test per module. State moves from Initializing to either
 * Error or SelectingCalibrationTools, then through SavingSelectedTools to Calibrating as Proceed
 * is called. Subclasses supply the required tool types, the selection checks and the saving step.
 * Changes in the tool and balance data are re-raised as a CalibrationToolsDataList change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ServiceTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    public abstract class CalibrationBaseActivity : ChecklistTestBaseActivity
    {
        #region Fields
        private readonly ICalibrationToolsDataList _calibrationToolsDataList;
        private readonly IBalanceServiceTool _balanceServiceTool;
        private readonly ITestList _testList;
        private readonly IAquariusBaseModuleManager _moduleManager;

        private CalibrationActivityState _state;
        #endregion

        #region Properties
        /// <summary>
        /// Tool types that must exist in the tool data list; an empty collection means no tool can
        /// be missing.
        /// </summary>
        protected abstract ICollection<CalibrationToolType> CalibrationTools { get; }
        public bool MissingCalibrationToolError { get; protected set; }
        public ICalibrationToolsDataList CalibrationToolsDataList => _calibrationToolsDataList;
        public IBalanceServiceTool BalanceServiceTool => _balanceServiceTool;
        public abstract bool CalibrationToolsAreSelected { get; }
        public abstract bool SomeCalibrationToolsAreSelected { get; }
        public CalibrationActivityState State
        {
            get { return _state; }
            // Raises PropertyChanged only when the value changes; setting Calibrating twice
            // notifies once.
            protected set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. Unsaved data is reported in any state other than
        /// NotStarted, SelectingCalibrationTools and Error, or whenever some tools are picked. For
        /// example, SelectingCalibrationTools with one tool chosen returns true.
        /// </summary>
        public override bool HasUnsavedData => State != CalibrationActivityState.NotStarted
                                               && State != CalibrationActivityState.SelectingCalibrationTools
                                               && State != CalibrationActivityState.Error
                                               || SomeCalibrationToolsAreSelected;
        #endregion

        public CalibrationBaseActivity(ICalibrationToolsDataList calibrationToolsDataList,
            IBalanceServiceTool balanceServiceTool,
            ITestList testList,
            ICore core, IArmService armService,
            PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication.IDeviceCommunication deviceCommunication,
            IAquariusBaseModuleManager moduleManager,
            IConnectedModuleManager connectedModuleManager,
            IMethodExecutorBase methodExecutor,
            IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, null, eventNotifier, recordService)
        {
            // Only these two arguments are checked here; the other dependencies go straight to the
            // base constructor, which receives null for one argument.
            if (calibrationToolsDataList == null)
                throw new ArgumentNullException(nameof(calibrationToolsDataList));
            if (balanceServiceTool == null)
                throw new ArgumentNullException(nameof(balanceServiceTool));

            _calibrationToolsDataList = calibrationToolsDataList;
            _balanceServiceTool = balanceServiceTool;
            _testList = testList;
            _moduleManager = moduleManager;
        }
        #region Base Methods
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Set first so listeners see Initializing while data loads; if a later step throws,
            // State stays Initializing.
            State = CalibrationActivityState.Initializing;

            // Tool and balance data are loaded and subscribed before the base initialization, so
            // they already exist when the base class runs.
            _calibrationToolsDataList.InitializeData();
            _calibrationToolsDataList.PropertyChanged += Data_PropertyChanged;

            _balanceServiceTool.InitializeData();
            _balanceServiceTool.PropertyChanged += Data_PropertyChanged;

            await base.OnInitializeAsync(cancellationToken);

            // The missing-tool check needs the loaded tool list, so it comes after InitializeData.
            // A failure sets the flag the view model reads to show the missing-tool instruction.
            if (CalibrationToolsAreMissing())
            {
                MissingCalibrationToolError = true;
                State = CalibrationActivityState.Error;
            }
            else
            {
                State = CalibrationActivityState.SelectingCalibrationTools;
            }
        }
        /// <summary>
        /// Checks if calibration tools are missing in the calibration tool data list
        /// e.g. Check if multimeter is missing among the calibration tools
        /// </summary>
        protected bool CalibrationToolsAreMissing()
        {
            // Returns true at the first required type that has no entry in the list; if every type
            // is present, or none is required, the result is false.
            foreach (var calibrationToolType in CalibrationTools)
            {
                if(!_calibrationToolsDataList.HasCalibrationToolType(calibrationToolType))
                    return true;
            }
            return false;
        }
        protected void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change in the tool or balance data is reported as a change of
            // CalibrationToolsDataList, so bindings that read through it refresh.
            RaisePropertyChanged(nameof(CalibrationToolsDataList));
        }

        /// <summary>
        ///     Initializes checklist tests from the test list
        /// </summary>
        /// <returns></returns>
        protected override async Task<List<IChecklistTest>> GetInitializedTestList(CancellationToken cancellationToken)
        {
            //Initialize checklist tests from the test list
            var checklistTests = new List<IChecklistTest>();
            var moduleNamesAndSerialNumbers =
                await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType, cancellationToken);

            // One-based module number that increases after each test is created; three modules
            // give the numbers 1, 2 and 3.
            int moduleCount = 1;
            foreach (var moduleData in moduleNamesAndSerialNumbers)
            {
                // Count is read before Add, so only the first module's test starts expanded.
                CalibrationChecklistTest checklistTest = new CalibrationChecklistTest(_testList, null, _moduleManager, moduleData, moduleCount++, (checklistTests.Count < 1));
                await checklistTest.InitializeAsync(cancellationToken);
                // Subscribed after InitializeAsync, so changes raised during initialization are
                // not forwarded. An empty module list returns an empty test list.
                checklistTest.PropertyChanged += ChecklistTest_PropertyChanged;
                checklistTests.Add(checklistTest);
            }
            return checklistTests;
        }
        /// <summary>
        ///     When user selects "Next"/"Finish" or "Close".
        /// </summary>
        public virtual Task Proceed()
        {
            // Acts only in SelectingCalibrationTools, Calibrating and Error; in any other state
            // the call does nothing. The work runs synchronously and the returned task is already
            // complete.
            switch (State)
            {
                case CalibrationActivityState.SelectingCalibrationTools:
                    // SavingSelectedTools is visible while SaveSelectedTools runs; if it throws,
                    // State stays there and never reaches Calibrating.
                    State = CalibrationActivityState.SavingSelectedTools;
                    SaveSelectedTools();
                    State = CalibrationActivityState.Calibrating;
                    break;
                case CalibrationActivityState.Calibrating:
                    Finish();
                    break;
                case CalibrationActivityState.Error:
                    // In Error, only completion is signalled; nothing is saved.
                    RaiseCompleted();
                    break;
            }
            return Task.FromResult(0);
        }
        /// <summary>
        ///     Resets all related sub-checklists to its default value when the test attempt is started
        /// </summary>
        protected override void ResetTest(IChecklistTestItem testItem)
        {
            // For a CalibrationChecklistTest, clearing the path disables its
            // OpenResultFileCommand. Items that belong to no calibration test are ignored.
            ICalibrationChecklistTest calibrationTest = GetCalibrationChecklistTest(testItem);
            if (calibrationTest != null)
                calibrationTest.ResultFileFullPath = string.Empty;
        }
        protected ICalibrationChecklistTest GetCalibrationChecklistTest(IChecklistTestItem testItem)
        {
            // Returns the first calibration test whose checklist contains the item, or null if
            // none does.
            foreach (var test in ChecklistTests)
            {
                if (test is ICalibrationChecklistTest calTest && test.Checklist.Contains(testItem))
                    return calTest;
            }
            return null;
        }
        #endregion
        #region Custom Methods
        protected abstract void SaveSelectedTools();
        protected override bool RequiresResultFileExport => true;
        #endregion
    }
}
