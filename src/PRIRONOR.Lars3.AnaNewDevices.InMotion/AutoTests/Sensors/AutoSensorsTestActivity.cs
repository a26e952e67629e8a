using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.BaseClasses;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Sensors
{
    /// <summary>
    /// Class AutoSensorsTestActivity.
    /// </summary>
    public class AutoSensorsTestActivity : InMotionChecklistBaseActivity
    {
        /// <summary>
        /// The _core
        /// </summary>
        private readonly ICore   _core;
        /// <summary>
        /// The related error data
        /// </summary>
        IInMotionTestError ErrorData;

        /// <summary>
        /// The _items
        /// </summary>
        private ChecklistItem[] _items;
        /// <summary>
        /// The _stabilization timer
        /// </summary>
        private readonly StabilizationTimer _stabilizationTimer;
        /// <summary>
        /// The _in motion communication
        /// </summary>
        private readonly IInMotionCommunication _inMotionCommunication;
        /// <summary>
        /// The _has arm a
        /// </summary>
        private bool _hasArmA;
        /// <summary>
        /// The _has arm b
        /// </summary>
        private bool _hasArmB;
        /// <summary>
        /// The _has tower a
        /// </summary>
        private bool _hasTowerA;
        /// <summary>
        /// The _has tower b
        /// </summary>
        private bool _hasTowerB;
        /// <summary>
        /// The _has kf function board
        /// </summary>
        private bool _hasKfFunctionBoard;
        /// <summary>
        /// The _has px function board
        /// </summary>
        private bool _hasPxFunctionBoard;
        /// <summary>
        /// The _has rack drive
        /// </summary>
        private bool _hasRackDrive;
        /// <summary>
        /// The _record service
        /// </summary>
        private IRecordService _recordService;
        /// <summary>
        /// The _instrument information
        /// </summary>
        InMotionInstrumentInfo _instrumentInfo;
        /// <summary>
        /// The _act auto sensors test state
        /// </summary>
        private AutoSensorsTestState _actAutoSensorsTestState = AutoSensorsTestState.ReadyState;
        /// <summary>
        /// The results list
        /// </summary>
        public ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
        /// <summary>
        /// The error list
        /// </summary>
        public ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoSensorsTestActivity"/> class.
        /// </summary>
        /// <param name="recordService">The record service.</param>
        /// <param name="core">The core.</param>
        /// <param name="inMotionCommunication">The in motion communication.</param>
        public AutoSensorsTestActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication)
            : base(ChecklistActivityState.Started, recordService)
        {
            _stabilizationTimer = new StabilizationTimer();
            _inMotionCommunication = inMotionCommunication;
            _stabilizationTimer.PropertyChanged += StabilizationTimer_PropertyChanged;
            _core = core;
            _recordService = recordService;
        }

        /// <summary>
        /// Called when [evt user input required].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EInMotionUserInstruction"/> instance containing the event data.</param>
        void OnevtUserInputRequired(object sender, EInMotionUserInstruction e)
        {
            // The instrument asks for a manual vial step. This handler only moves the state so the
            // view can prompt the operator. Proceed then releases the instrument.
            if (e == EInMotionUserInstruction.insertVialWithoutCap)
            {
                ActAutoSensorsTestState = AutoSensorsTestState.PxBeakerDetectionChangeVialState;
            }
            if (e == EInMotionUserInstruction.removeVial)
            {
                ActAutoSensorsTestState = AutoSensorsTestState.PxBeakerDetectionRemoveVialState;
            }
        }
        /// <summary>
        /// Stabilizations the timer property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void StabilizationTimer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The progress value follows the countdown counter, so the view shows seconds left.
            ActProgressValue = _stabilizationTimer.Counter;
        }

        /// <summary>
        /// Called when [cancel asynchronous].
        /// </summary>
        /// <returns>Task.</returns>
        protected override async Task OnCancelAsync()
        {
            _stabilizationTimer.PropertyChanged -= StabilizationTimer_PropertyChanged;
            // The handler is removed so a later instrument prompt cannot change the state of a
            // cancelled activity.
            _inMotionCommunication.GetInMotionConnection().GetInMotionService().evtUserInputRequired -= new EventHandler<EInMotionUserInstruction>(OnevtUserInputRequired);
            ((CountdownTimer)_stabilizationTimer)?.Cleanup();
            // The mechanics are reset before the base cancel runs, while the cancellation token
            // may still let the reset command through.
            await ResetMechanicsAsync();
            await base.OnCancelAsync();
        }

        /// <summary>
        /// Called when [activated asynchronous].
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // The progress bar starts full, at the current countdown length.
            ActProgressValue = CountBackTime;
            await base.OnActivatedAsync(cancellationToken);
        }
        /// <summary>
        /// Called when [initialize asynchronous].
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            HasKfFunctionBoard = await _inMotionCommunication
                .HasKfFunctionBoardAsync(cancellationToken);
            HasPxFunctionBoard = await _inMotionCommunication
                .HasPxFunctionBoardAsync(cancellationToken);
            _instrumentInfo = await _inMotionCommunication
                .GetInstrumentInfoAsync(cancellationToken);
            // The arm (smart sensor) checks are queried only on devices without a KF or PX
            // function board. Otherwise HasArmA and HasArmB keep their previous values, false on a
            // new instance.
            if (!HasKfFunctionBoard && !HasPxFunctionBoard)
            {
                HasArmA = await _inMotionCommunication.IsArmAvailable(
                    base.CancellationTokenSource.Token,
                    EInMotionTower.eInMotionTower_TowerA);
                HasArmB = await _inMotionCommunication.IsArmAvailable(
                    base.CancellationTokenSource.Token,
                        EInMotionTower.eInMotionTower_TowerB);
            }
            // Tower A is counted only when neither function board is present, so a KF or PX device
            // never lists the tower A beaker item. Tower B has no such condition.
            HasTowerA = await _inMotionCommunication
                .IsTowerAvailable(
                    base.CancellationTokenSource.Token,
                    EInMotionTower.eInMotionTower_TowerA)
                && !HasPxFunctionBoard && !HasKfFunctionBoard;
            HasTowerB = await _inMotionCommunication.IsTowerAvailable(
                base.CancellationTokenSource.Token,
                EInMotionTower.eInMotionTower_TowerB);
            HasRackDrive = await _inMotionCommunication.IsRackDriveAvailable(
                base.CancellationTokenSource.Token);

            // Only a PX device without a rack drive needs the operator to exchange or remove the
            // test vial. That is why the instrument's user-input event is subscribed only in this
            // case. OnCancelAsync removes the handler again.
            if (HasPxFunctionBoard)
            {
                if (!HasRackDrive)
                {
                    _inMotionCommunication.GetInMotionConnection().
                        GetInMotionService().evtUserInputRequired +=
                        new EventHandler<EInMotionUserInstruction>(OnevtUserInputRequired);
                }
            }
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Called when [activate asynchronous].
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        /// <exception cref="ConnectionRequiredException"></exception>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Tests need a live instrument connection. Without one, activation fails before any
            // mechanics move.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            // The mechanics are reset before the base activation, so every test starts from a
            // known position.
            await ResetMechanicsAsync();
            await base.OnActivateAsync(cancellationToken);
        }
        /// <summary>
        /// Performs the do test.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="test">The test.</param>
        /// <param name="errorText">The error text.</param>
        /// <param name="method">The method.</param>
        /// <param name="errorState">State of the error.</param>
        /// <returns>Task.</returns>
        private async Task DoTestAsync(AutoSensorsTestState state, string test, string errorText, InMotionMethods method, AutoSensorsTestState errorState)
        {
            ActAutoSensorsTestState = state;
            InMotionError inMotionError = new InMotionError();
            // Rack and beaker tests need a rack. With no rack, the state asks the operator to
            // mount one and returns without setting a result. The checklist item keeps the
            // not-available option that its Start method or DeleteResult set.
            if (method == InMotionMethods.RunRackDetectionTest || method == InMotionMethods.RunBeakerDetectionTestA
                || method == InMotionMethods.RunBeakerDetectionTestB)
            {
                try
                {
                    EModernTimes_RackType rackType =
                     ((global::EModernTimes_RackType)(await ExecuteMethod(InMotionMethods.GetRackType)));
                    if (rackType == EModernTimes_RackType.eModernTimes_RackType_None)
                    {
                        ActAutoSensorsTestState = AutoSensorsTestState.MountRackState;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    DeviceMessage = ex.Message;
                    SetResult(ExecutorResult.Failed, test);
                    ActAutoSensorsTestState = errorState;
                    return;
                }
            }
            switch (method)
            {
                case InMotionMethods.RunBeakerDetectionTestB:
                case InMotionMethods.RunBeakerDetectionTestA:
                    // A PX device runs its vial detection in place of the tower beaker test, so
                    // both tower A and tower B calls go through the same PX method. Its error is
                    // taken from the result structure.
                    if (HasPxFunctionBoard)
                    {
                        method = InMotionMethods.RunPxVialDetectionTest;
                        InMotionPXVialDetectionResults result =
                            (InMotionPXVialDetectionResults)(await ExecuteMethod(method));
                        inMotionError = result.error;
                    }
                    else
                    {
                        inMotionError =
                            (InMotionError)(await ExecuteMethod(method));
                    }
                    break;
                case InMotionMethods.RunRackDetectionTest:
                    InMotionRackResults answer =
                        (InMotionRackResults)(await ExecuteMethod(method));
                    // A beep signals the end of the rack test to the operator. Its own result is
                    // ignored.
                    await ExecuteMethod(InMotionMethods.Beep);
                    inMotionError = answer.error;
                    break;
                case InMotionMethods.StartPxSafetyCoverTest:
                    // The safety cover test shows a 30 second countdown, ticking every 1000 ms.
                    // The countdown starts before the blocking device call, so the progress value
                    // counts down while the instrument waits.
                    CountBackTime = 30;
                    ActProgressValue = CountBackTime;
                    _stabilizationTimer.Initialize(CountBackTime, 1000);
                    InMotionPXSafetyCoverResults safetyResults =
                        (InMotionPXSafetyCoverResults)await ExecuteMethod(method);
                    inMotionError = safetyResults.error;
                    break;
                case InMotionMethods.RunSmartSensorDetectionTestA:
                case InMotionMethods.RunSmartSensorDetectionTestB:
                    // Smart sensor tests use a 20 second countdown with the same 1000 ms tick.
                    CountBackTime = 20;
                    ActProgressValue = CountBackTime;
                    _stabilizationTimer.Initialize(CountBackTime, 1000);
                    inMotionError =
                        (InMotionError)(await ExecuteMethod(method));
                    await ExecuteMethod(InMotionMethods.Beep);
                    break;
            }
            _stabilizationTimer.Stop();
            AddToErrorList(errorText, inMotionError);
            // An error code of 0 means pass; any other value means fail. Only the matching option
            // is checked here.
            SetResult(inMotionError.errorCode == 0 ? ExecutorResult.Passed : ExecutorResult.Failed, test);
            if (inMotionError.errorCode == 0)
            {
                ActAutoSensorsTestState = AutoSensorsTestState.ReadyState;
            }
            else
            {
                // The device text is shown only on failure. On success DeviceMessage keeps its
                // last value.
                DeviceMessage = inMotionError.errorMessage + " " + inMotionError.errorDetail;
                ActAutoSensorsTestState = errorState;
            }
        }
        /// <summary>
        /// Racks the detection test asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task RackDetectionTestAsync()
        {
            // The rack test is started directly from the view, without a "Started" state or
            // Proceed.
            DeleteResult("RackDetectionTest");
            await DoTestAsync(AutoSensorsTestState.RackDetectionTestRunningState, "RackDetectionTest",
                InMotionText.RackDetectionTitle, InMotionMethods.RunRackDetectionTest, AutoSensorsTestState.RackDetectionFailedState);
        }
        /// <summary>
        /// Beakers the detection test a asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task BeakerDetectionTestAAsync()
        {
            DeleteResult("BeakerDetectionTestA");
            await DoTestAsync(AutoSensorsTestState.BeakerDetectionTestARunningState,
                "BeakerDetectionTestA",
                InMotionText.BeakerDetectionTestTowerA, InMotionMethods.RunBeakerDetectionTestA, AutoSensorsTestState.BeakerDetectionFailedState);
        }
        /// <summary>
        /// Beakers the detection test b asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task BeakerDetectionTestBAsync()
        {
            // The previous tower B result is cleared in StartBeakerDetectionBTestAsync, not here.
            await DoTestAsync(AutoSensorsTestState.BeakerDetectionTestBRunningState,
                "BeakerDetectionTestB",
                InMotionText.BeakerDetectionTestTowerB, InMotionMethods.RunBeakerDetectionTestB, AutoSensorsTestState.BeakerDetectionFailedState);
        }
        /// <summary>
        /// Safeties the cover detection test asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task SafetyCoverDetectionTestAsync()
        {
            await DoTestAsync(AutoSensorsTestState.SafetyCoverDetectionTestRunningState,
                "SafetyCoverDetectionTest",
                InMotionText.SafetyCoverTest, InMotionMethods.StartPxSafetyCoverTest, AutoSensorsTestState.SafetyCoverDetectionTestFailedState);
        }

        /// <summary>
        /// Called when [reset].
        /// </summary>
        protected override void OnReset()
        {
            // The checklist is rebuilt from the availability flags, so OnInitializeAsync must have
            // filled them before a reset.
            List < ChecklistItem > items = new List<ChecklistItem>();
            if(HasRackDrive)
            {
                items.Add(new ChecklistItem("", "RackDetectionTest", "InMotion:RackDetectionTestResult", CreateOptions()));
            }
            if (HasTowerA)
            {
                items.Add(new ChecklistItem("", "BeakerDetectionTestA", "InMotion:BeakerDetectionTestTowerAResultReturned", CreateOptions()));
            }
            if (HasTowerB)
            {
                items.Add(new ChecklistItem("", "BeakerDetectionTestB", "InMotion:BeakerDetectionTestTowerBResultReturned", CreateOptions()));
            }
            if (HasArmA)
            {
                items.Add(new ChecklistItem("", "SmartSensorDetectionA", "InMotion:SmartSensArmATestResultReturnedFromInstrument", CreateOptions()));
            }
            if (HasArmB)
            {
                items.Add(new ChecklistItem("", "SmartSensorDetectionB", "InMotion:SmartSensArmBTestResultReturnedFromInstrument", CreateOptions()));
            }
            if(HasKfFunctionBoard)
            {
                // KF and PX devices reuse the identifier "BeakerDetectionTestA" for vial
                // detection. SetResult and DeleteResult act on every item with a given identifier,
                // so a device with both boards would get both items set together.
                items.Add(new ChecklistItem("", "BeakerDetectionTestA", "InMotion:VialDetectionTestReturned", CreateOptions()));
            }
            if (HasPxFunctionBoard)
            {
                items.Add(new ChecklistItem("", "BeakerDetectionTestA", "InMotion:VialDetectionTestReturned", CreateOptions()));
                items.Add(new ChecklistItem("", "SafetyCoverDetectionTest", "InMotion:SafetyCoverTestResultFromTheInstrument", CreateOptions()));
            }
            _items = items.ToArray();
            ErrorList.Clear();
            base.OnReset();
        }

        /// <summary>
        /// Creates the options.
        /// </summary>
        /// <returns>IChecklistItemOption[].</returns>
        private static IChecklistItemOption[] CreateOptions()
        {
            // A new option set is built on every call, so no two items share option objects. Not
            // available is checked by default until a test result arrives.
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    Name = PRIRONOR.Lars3.Balance.Properties.Text.ChecklistResultPass,
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption
                {
                    Name = PRIRONOR.Lars3.Balance.Properties.Text.ChecklistResultFail,
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption
                {
                    Name = PRIRONOR.Lars3.Balance.Properties.Text.NA,
                    RelatedResult = ExecutorResult.NotAvailable,
                    IsChecked = true
                },
            };
        }
        /// <summary>
        /// Gets the checklist options.
        /// </summary>
        /// <value>The checklist options.</value>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        /// <summary>
        /// Gets the activity's name.
        /// </summary>
        public override string Name => InMotionText.SensorsTestsTitle;

        /// <summary>
        /// Gets the checklist.
        /// </summary>
        /// <value>The checklist.</value>
        public override IEnumerable<IChecklistItem> Checklist => _items;

        #region Properties
        public string DeviceMessage {
            get { return _deviceMessage; }
            set { _deviceMessage = value; RaisePropertyChanged(nameof(DeviceMessage)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AutoSensorsTestActivity"/> has arm a.
        /// </summary>
        /// <value><c>true</c> if has arm a; otherwise, <c>false</c>.</value>
        public bool HasArmA
        {
            get { return _hasArmA; }
            set { _hasArmA = value; RaisePropertyChanged(nameof(HasArmA)); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AutoSensorsTestActivity"/> has arm b.
        /// </summary>
        /// <value><c>true</c> if has arm b; otherwise, <c>false</c>.</value>
        public bool HasArmB
        {
            get { return _hasArmB; }
            set { _hasArmB = value; RaisePropertyChanged(nameof(HasArmB)); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AutoSensorsTestActivity"/> has tower a.
        /// </summary>
        /// <value><c>true</c> if has tower a; otherwise, <c>false</c>.</value>
        public bool HasTowerA
        {
            get { return _hasTowerA; }
            set { _hasTowerA = value; RaisePropertyChanged(nameof(HasTowerA)); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AutoSensorsTestActivity"/> has tower b.
        /// </summary>
        /// <value><c>true</c> if has tower b; otherwise, <c>false</c>.</value>
        public bool HasTowerB
        {
            get { return _hasTowerB; }
            set { _hasTowerB = value; RaisePropertyChanged(nameof(HasTowerB)); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AutoSensorsTestActivity"/> has rack drive.
        /// </summary>
        /// <value><c>true</c> if has rack drive; otherwise, <c>false</c>.</value>
        public bool HasRackDrive
        {
            get { return _hasRackDrive; }
            set { _hasRackDrive = value; RaisePropertyChanged(nameof(HasRackDrive)); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AutoSensorsTestActivity"/> has kf function board.
        /// </summary>
        /// <value><c>true</c> if has kf function board; otherwise, <c>false</c>.</value>
        public bool HasKfFunctionBoard
        {
            get { return _hasKfFunctionBoard; }
            set { _hasKfFunctionBoard = value; RaisePropertyChanged(nameof(HasKfFunctionBoard)); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AutoSensorsTestActivity"/> has px function board.
        /// </summary>
        /// <value><c>true</c> if has px function board; otherwise, <c>false</c>.</value>
        public bool HasPxFunctionBoard
        {
            get { return _hasPxFunctionBoard; }
            set { _hasPxFunctionBoard = value; RaisePropertyChanged(nameof(HasPxFunctionBoard)); }
        }
        /// <summary>
        /// Gets the state of the act auto sensors test.
        /// </summary>
        /// <value>The state of the act auto sensors test.</value>
        public AutoSensorsTestState ActAutoSensorsTestState {
            get { return _actAutoSensorsTestState; }
            private set { _actAutoSensorsTestState = value; RaisePropertyChanged(nameof(ActAutoSensorsTestState)); }
        }
        /// <summary>
        /// The _act progress value
        /// </summary>
        private int _actProgressValue;
        /// <summary>
        /// The _device message
        /// </summary>
        private string _deviceMessage;
        /// <summary>
        /// Gets the act progress value.
        /// </summary>
        /// <value>The act progress value.</value>
        public int ActProgressValue {
            get { return _actProgressValue; }
            private set { _actProgressValue = value; RaisePropertyChanged(nameof(ActProgressValue)); }
        }

        /// <summary>
        /// The count back time
        /// </summary>
        int countBackTime;
        /// <summary>
        /// Gets the count back time.
        /// </summary>
        /// <value>The count back time.</value>
        public int CountBackTime {
            get { return countBackTime; }
            private set { countBackTime = value; RaisePropertyChanged(nameof(CountBackTime)); }
        }

        #endregion

        /// <summary>
        /// Proceeds this instance.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task Proceed()
        {
            // Proceed runs the test that one of the Start methods armed. The Start methods only
            // set a "Started" state and never talk to the instrument themselves.
            if (ActAutoSensorsTestState == AutoSensorsTestState.SmartSensorDetectionTestAStartedState)
            {
                await SmartSensorsDetectionATestAsync();
                return;
            }
            if(ActAutoSensorsTestState == AutoSensorsTestState.SmartSensorDetectionTestBStartedState)
            {
                await SmartSensorsDetectionBTestAsync();
                return;
            }
            if (ActAutoSensorsTestState == AutoSensorsTestState.BeakerDetectionTestAStartedState)
            {
                await BeakerDetectionTestAAsync();
                return;
            }
            if(ActAutoSensorsTestState == AutoSensorsTestState.BeakerDetectionTestBStartedState)
            {
                await BeakerDetectionTestBAsync();
                return;
            }
            if(ActAutoSensorsTestState == AutoSensorsTestState.SafetyCoverDetectionTestStartedState)
            {
                await SafetyCoverDetectionTestAsync();
                return;
            }
            // After the operator handled the vial, setting evtContinueTest lets the waiting
            // instrument test go on. The state is set back to a running state so Proceed is not
            // triggered twice for the same prompt.
            if((ActAutoSensorsTestState == AutoSensorsTestState.PxBeakerDetectionChangeVialState)||
                (ActAutoSensorsTestState == AutoSensorsTestState.PxBeakerDetectionRemoveVialState))
            {
                _inMotionCommunication.GetInMotionConnection().GetInMotionService().evtContinueTest.Set();
                ActAutoSensorsTestState = AutoSensorsTestState.RackDetectionTestRunningState;
                return;
            }
            // Any state that has no pending test ends the whole activity. Mechanics are reset
            // first, then the activity finishes.
            await ResetMechanicsAsync();
            State = ChecklistActivityState.ReadyToFinish;
            await Finish();
        }

        /// <summary>
        /// Smarts the sensors detection a test asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task SmartSensorsDetectionATestAsync()
        {
            await DoTestAsync(AutoSensorsTestState.SmartSensorDetectionTestARunningState, "SmartSensorDetectionA",
                InMotionText.SmartSensDetectionTestArmA, InMotionMethods.RunSmartSensorDetectionTestA, AutoSensorsTestState.SmartSensorDetectionFailedState);
        }
        /// <summary>
        /// Smarts the sensors detection b test asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task SmartSensorsDetectionBTestAsync()
        {
            await DoTestAsync(AutoSensorsTestState.SmartSensorDetectionTestBRunningState, "SmartSensorDetectionB",
                InMotionText.SmartSensDetectionTestArmB, InMotionMethods.RunSmartSensorDetectionTestB, AutoSensorsTestState.SmartSensorDetectionFailedState);
        }

        /// <summary>
        /// Starts the smart sensors detection a test asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task StartSmartSensorsDetectionATestAsync()
        {
            DeleteResult("SmartSensorDetectionA");
            ActAutoSensorsTestState = AutoSensorsTestState.SmartSensorDetectionTestAStartedState;
            // The progress value is reset to the last countdown length before the operator
            // confirms.
            ActProgressValue = CountBackTime;
            await Task.FromResult(0);
        }
        /// <summary>
        /// Starts the smart sensors detection b test asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task StartSmartSensorsDetectionBTestAsync()
        {
            DeleteResult("SmartSensorDetectionB");
            ActAutoSensorsTestState = AutoSensorsTestState.SmartSensorDetectionTestBStartedState;
            ActProgressValue = CountBackTime;
            await Task.FromResult(0);
        }
        /// <summary>
        /// Starts the beaker detection a test asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task StartBeakerDetectionATestAsync()
        {
            DeleteResult("BeakerDetectionTestA");
            ActAutoSensorsTestState = AutoSensorsTestState.BeakerDetectionTestAStartedState;
            await Task.FromResult(0);
        }
        /// <summary>
        /// Starts the beaker detection b test asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task StartBeakerDetectionBTestAsync()
        {
            DeleteResult("BeakerDetectionTestB");
            ActAutoSensorsTestState = AutoSensorsTestState.BeakerDetectionTestBStartedState;
            await Task.FromResult(0);
        }
        /// <summary>
        /// Starts the safety cover detection test.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task StartSafetyCoverDetectionTest()
        {
            DeleteResult("SafetyCoverDetectionTest");
            ActAutoSensorsTestState = AutoSensorsTestState.SafetyCoverDetectionTestStartedState;
            await System.Threading.Tasks.Task.FromResult(0);
        }

        /// <summary>
        /// Resets the mechanics asynchronous.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task ResetMechanicsAsync()
        {
            try {
                ActAutoSensorsTestState = AutoSensorsTestState.ResetMechanicsState;
                string test = InMotionText.ResetMechanics;
                // The answer is cast to InMotionError. A different type throws, and the catch
                // below swallows it.
                object resetMechanicsAnswer =
                    await ExecuteMethod(InMotionMethods.ResetMechanics);
                AddToErrorList(test, (InMotionError)resetMechanicsAnswer);
                ActAutoSensorsTestState = AutoSensorsTestState.ReadyState;
            } catch (Exception) {
                //No Error to ErrorList (Normally Reset with no Action)
            }
        }
        /// <summary>
        /// Executes the method.
        /// </summary>
        /// <param name="inMotionMethod">The in motion method.</param>
        /// <returns>Task&lt;System.Object&gt;.</returns>
        private async Task<System.Object> ExecuteMethod(InMotionMethods inMotionMethod)
        {
            // Each call builds its own communication and executor and runs on a worker thread.
            // Cancelling the activity's token stops a call that has not started yet and is also
            // passed to the executor.
            return await Task.Run(async () => await new SynchronousExecutor(new InMotionCommunication(_core),
                inMotionMethod, CancellationTokenSource).Execute(0u)
                , base.CancellationTokenSource.Token);
        }

        /// <summary>
        /// Sets the result.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="testIdentifier">The test identifier.</param>
        private void SetResult(ExecutorResult result, string testIdentifier)
        {
            // Every checklist item with this identifier is updated. An unknown identifier changes
            // nothing.
            foreach (IChecklistItem item in Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (IChecklistItemOption cbitem in item.Options)
                    {
                        if (cbitem.RelatedResult == result)
                        {
                            // Only the matching option is set to checked here. Clearing the others
                            // is left to the option handling outside this method.
                            cbitem.IsChecked = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the result.
        /// </summary>
        /// <param name="testIdentifier">The test identifier.</param>
        private void DeleteResult(string testIdentifier)
        {
            foreach (IChecklistItem item in Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (IChecklistItemOption cbitem in item.Options)
                    {
                        // The not-available option is found by its display text, so this depends
                        // on CreateOptions using the same resource string.
                        if (cbitem.Name == Balance.Properties.Text.NA)
                        {
                            cbitem.IsChecked = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds to error list.
        /// </summary>
        /// <param name="test">The test.</param>
        /// <param name="error">The error.</param>
        private void AddToErrorList(string test, InMotionError error)
        {
            // Passed results produce no entry, so ErrorList holds failures only.
            if (error.errorCode == 0) return;

            ErrorData = new InMotionTestError();
 
            if (HasKfFunctionBoard || HasPxFunctionBoard) //KF or PX Function Board Device
            {
                // On function board devices, error code 519 is reported under the vial detection
                // title, whatever test raised it.
                if(error.errorCode == 519)
                {
                    //Beaker Vial Detection failed
                    ErrorData.ItemText1 = InMotionText.VailDetectionTest;
                }
                else
                {
                    ErrorData.ItemText1 = test;
                }
            }
            else
            {
                ErrorData.ItemText1 = test;
            }

            ErrorData.ItemText2 = error.errorCode.ToString();
            // Empty texts are shown as "-" so the record table never gets blank cells.
            ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
            ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
            ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";
            ErrorList.Add(ErrorData);
        }

        /// <summary>
        /// Creates the record.
        /// </summary>
        protected override void CreateRecord()
        {
            // Record order: software version, results title, checklist, remarks, then device
            // errors only when there are any.
            _recordService.StartRecord(GetType().FullName);
            FormattedResult fr = new FormattedResult();
            fr.AppendTableRow(new TableRow { Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion } });
            fr.AppendTitle(new Title { Key = "Base:Results" });
            AppendChecklistTable(fr);
            AppendRemarks(fr);
            if (ErrorList.Count > 0)
            {
                fr.AppendTitle(new Title() { Key = "InMotion:DeviceErrorStatus" });
                // A failing error row is dropped quietly, so the record is still finished.
                try {
                    foreach (IInMotionTestError item in ErrorList)
                    {
                        fr.AppendTableRow(new TableRow
                        {
                            Values =
                            new[] { item.ItemText1, InMotionText.Code + ": " + item.ItemText2,
                                        InMotionText.Message + ": " + item.ItemText3,InMotionText.Source + ": " + item.ItemText4,
                                            InMotionText.Detail + ": " + item.ItemText5}
                        });
                    }
                } catch(Exception) { }//No Error reported
            }
            _recordService.AppendPart(fr);
            _recordService.FinishRecord();
            // The customer report entry is made only after the record is closed.
            CreateCustomerReportEntry();
        }
    }
}
