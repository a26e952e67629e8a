/*
 * Runs a manual checklist of hardware checks (oven fan, stop valve, heating tube, air pump, oven
 * heating, gas flow) against a connected device and records the outcome. OnInitializeAsync probes
 * which optional components exist and sets default targets, OnActivateAsync requires a connected
 * core and resets the mechanics, and OnActivatedAsync starts a 500 ms polling loop. Each Start/Run
 * method rebuilds the checklist through NewList and sends one device command through
 * DoFunctionAsync, which drives the shared ActKfManTestsState value and records device errors in
 * ErrorList and as Failed on the matching checklist item. Air pump and stop valve only arm on
 * their first call; Proceed sends their command. CreateRecord writes the checklist, remarks and
 * collected errors into a record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.KfManTests
{
    public class KfManTestsActivity : InMotionChecklistBaseActivity
    {
        #region [Private member variables]

        /// <summary>
        /// Current step of the manual test sequence; starts at ReadyState and is read by Proceed,
        /// Item_PropertyChanged and the polling loop to decide what to do next.
        /// </summary>
        private KfManTestsState _actKfManTestsState = KfManTestsState.ReadyState;
        /// <summary>
        /// Last error returned by the polling loop's GetLastError call; overwritten on every poll
        /// made in a running state.
        /// </summary>
        private inMotionService.InMotionError actErrorState = new inMotionService.InMotionError();
        private readonly ICore _core;

        private IInMotionTestError ErrorData;
        public ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
        public ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();

        /// <summary>
        /// Backing array for Checklist; it stays null until NewList or OnReset fills it, and each
        /// of them replaces the whole array.
        /// </summary>
        private ChecklistItem[] _items;

        private readonly IInMotionCommunication _inMotionCommunication;
        private IRecordService _recordService;

        /// <summary>
        /// Filled in OnInitializeAsync and read by CreateRecord for the software version row, so a
        /// record needs initialization to have run first.
        /// </summary>
        private inMotionService.InMotionInstrumentInfo _instrumentInfo;


        #endregion

        /// <summary>
        /// The base is constructed in the Started state, and the same record service is also kept
        /// locally so CreateRecord can write to it directly.
        /// </summary>
        public KfManTestsActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
        }

        #region [ChecklistActivity]

        /// <summary>
        /// Default option set with only N/A checked, because CreateOptions marks the option
        /// matching the result it is given.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions(ExecutorResult.NotAvailable);

        public override string Name => InMotionText.KfSpecificTestsManualTitle;
        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Builds the three options Pass, Fail and N/A in that order and checks the one whose
        /// RelatedResult equals actResult; for example Failed gives false, true, false. Any other
        /// enum value leaves all three unchecked.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions(ExecutorResult actResult)
        {
            var pass = false;
            var fail = false;
            var na = false;
            switch (actResult)
            {
                case ExecutorResult.Passed:
                    pass = true;
                    break;
                case ExecutorResult.Failed:
                    fail = true;
                    break;
                case ExecutorResult.NotAvailable:
                    na = true;
                    break;
            }
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    Name = Text.ChecklistResultPass,
                    RelatedResult = ExecutorResult.Passed,
                    IsChecked = pass
                },
                new ChecklistItemOption
                {
                    Name = Text.ChecklistResultFail,
                    RelatedResult = ExecutorResult.Failed,
                    IsChecked = fail
                },
                new ChecklistItemOption
                {
                    Name = Text.NA,
                    RelatedResult = ExecutorResult.NotAvailable,
                    IsChecked = na
                }

            };
        }

        #endregion

        #region [Private member functions]

        /// <summary>
        /// Rebuilds the checklist so the item named by actTest is created with the last constructor
        /// flag true and every other item with false. Each item's options come from GetResult on
        /// the old list, so results already chosen carry over into the new array.
        /// </summary>
        private void NewList(string actTest)
        {
            // The null-conditional makes the first call, when _items is still null, skip
            // OnDeactivate; later calls deactivate before the list is replaced.
            if (this.Checklist?.Count() > 0)
                OnDeactivate();

            var itemList = new List<ChecklistItem>();

            itemList.Add(actTest == "OvenFanTest"
                ? new ChecklistItem("", "OvenFanTest", InMotionText.CheckWhetherIsFanIsActivated, CreateOptions(GetResult("OvenFanTest")), true)
                : new ChecklistItem("", "OvenFanTest", InMotionText.CheckWhetherIsFanIsActivated, CreateOptions(GetResult("OvenFanTest")), false));

            // Items for optional components are added only when OnInitializeAsync found them on
            // the device, so the list length varies from two to six items.
            if (HasStopValve == true)
                itemList.Add(actTest == "StopValveTest"
                    ? new ChecklistItem("", "StopValveTest", InMotionText.CheckIfYouCanNotifyTheValveActivationSound, CreateOptions(GetResult("StopValveTest")), true)
                    : new ChecklistItem("", "StopValveTest", InMotionText.CheckIfYouCanNotifyTheValveActivationSound, CreateOptions(GetResult("StopValveTest")),
                        false));

            if (HasHeatingTube == true)
                itemList.Add(actTest == "HeatingTubeTest"
                    ? new ChecklistItem("", "HeatingTubeTest", InMotionText.CheckIfYouCanNotifyTheTubeHeatingUpShort, CreateOptions(GetResult("HeatingTubeTest")), true)
                    : new ChecklistItem("", "HeatingTubeTest", InMotionText.CheckIfYouCanNotifyTheTubeHeatingUpShort, CreateOptions(GetResult("HeatingTubeTest")),
                        false));

            if (HasAirPump == true)
                itemList.Add(actTest == "AirPumpTest"
                    ? new ChecklistItem("", "AirPumpTest", InMotionText.CheckIfYouCanNotifyThePumpActivity, CreateOptions(GetResult("AirPumpTest")), true)
                    : new ChecklistItem("", "AirPumpTest", InMotionText.CheckIfYouCanNotifyThePumpActivity, CreateOptions(GetResult("AirPumpTest")),
                        false));

            itemList.Add(actTest == "OvenHeatingTest"
                ? new ChecklistItem("", "OvenHeatingTest", InMotionText.IsTheActualOvenTemperatureInTolerance, CreateOptions(GetResult("OvenHeatingTest")), true)
                : new ChecklistItem("", "OvenHeatingTest", InMotionText.IsTheActualOvenTemperatureInTolerance, CreateOptions(GetResult("OvenHeatingTest")), false));

            // The gas flow item exists only if the device has an air pump or a stop valve;
            // HasGasFlowTest is switched on here to match, and nothing shown sets it back to
            // false.
            if (HasAirPump == true || HasStopValve == true)
            {
                itemList.Add(actTest == "GasFlowTestTest"
                    ? new ChecklistItem("", "GasFlowTestTest", InMotionText.IsTheActualGasFlowInTolerance, CreateOptions(GetResult("GasFlowTestTest")), true)
                    : new ChecklistItem("", "GasFlowTestTest", InMotionText.IsTheActualGasFlowInTolerance, CreateOptions(GetResult("GasFlowTestTest")), false));

                HasGasFlowTest = true;
            }

            _items = itemList.ToArray();
            // Calls the base activation rather than this class's override, so the connection check
            // and mechanics reset in OnActivateAsync are not repeated; the task is not awaited, so
            // NewList returns before activation finishes.
            Task.Run(async () => await base.OnActivateAsync(CancellationTokenSource.Token));
        }

        /// <summary>
        /// Mechanics are reset before the base cancel runs, so the device is returned to its idle
        /// state even when the user cancels mid-test.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            await ResetMechanicsAsync();
            await base.OnCancelAsync();
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Starts the polling loop without awaiting it; it runs until the activation token is
            // cancelled.
            BackgroundWorker(500, cancellationToken);
            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// Activation fails with ConnectionRequiredException when the core is not connected, before
        /// any device command is sent.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();

            await ResetMechanicsAsync();

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Component probes use the activity's own CancellationTokenSource token, while the
        /// instrument info request uses the token passed in.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            HasHeatingTube = await _inMotionCommunication.IsHeatingTubeKfAvailable(CancellationTokenSource.Token);
            HasStopValve = await _inMotionCommunication.IsStopValveKfAvailable(CancellationTokenSource.Token);
            HasAirPump = await _inMotionCommunication.IsAirPumpKfAvailable(CancellationTokenSource.Token);

            _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);

            // Defaults are written to the backing fields, so the setter checks are skipped; 50 and
            // 80 lie inside the 40 to 280 and 20 to 200 ranges the setters enforce.
            targetOvenTemperature = 50;
            targetFlowRate = 80;

            await base.OnInitializeAsync(cancellationToken);
        }

        #endregion

        #region [ActivityViewModel properties]

        private string _deviceMessage;

        public string DeviceMessage
        {
            get => _deviceMessage;
            set
            {
                _deviceMessage = value;
                RaisePropertyChanged(nameof(DeviceMessage));
            }
        }


        /// <summary>
        /// Set once per initialization from the device probe and read by NewList and OnReset to
        /// decide which checklist items exist.
        /// </summary>
        bool _hasStopValve = false;

        public bool HasStopValve
        {
            get { return _hasStopValve; }
            private set
            {
                _hasStopValve = value;
                RaisePropertyChanged(nameof(HasStopValve));
            }
        }

        bool _hasHeatingTube = false;

        public bool HasHeatingTube
        {
            get { return _hasHeatingTube; }
            private set
            {
                _hasHeatingTube = value;
                RaisePropertyChanged(nameof(HasHeatingTube));
            }
        }


        private float actOvenTemperature;

        public float ActOvenTemperature
        {
            get => actOvenTemperature;
            set
            {
                actOvenTemperature = value;
                RaisePropertyChanged(nameof(ActOvenTemperature));
            }
        }

        private float actGasFlowRate;
        public float ActGasFlowRate
        {
            get => actGasFlowRate;
            set
            {
                actGasFlowRate = value;
                RaisePropertyChanged(nameof(ActGasFlowRate));
            }
        }

        private float? targetOvenTemperature;
        public float? TargetOvenTemperature
        {
            get => targetOvenTemperature;
            set
            {
                // The value is checked before it is stored, so a rejected value is reported to the
                // binding and the last valid one stays in the property.
                if (!value.HasValue)
                    throw new ArgumentException(Text.ArgumentExceptionEmptyFieldNotAllowed);
                // decimal.GetBits element 3 holds the scale in bits 16 to 23, and on a
                // little-endian machine byte 2 of that int is the scale, i.e. the number of
                // decimal places. For example 120.5 has scale 1 and is accepted, while 120.25 has
                // scale 2 and is rejected.
                var CountOfDecimalPlaces = BitConverter.GetBytes(decimal.GetBits((decimal)value.Value)[3])[2];
                if (CountOfDecimalPlaces > 1)
                    throw new ArgumentException(string.Format(Text.MaxDecimalPlacesAllowed, 1));

                // The range check runs after the decimal check, so 300.25 is reported as having
                // too many decimal places rather than being out of range.
                if (value < 40 || value > 280) throw new ArgumentException(string.Format(InMotionText.OvenTemperatureMustBeBetween, 40, 280));
                targetOvenTemperature = value;
                RaisePropertyChanged(nameof(TargetOvenTemperature));
            }
        }

        private float? targetFlowRate;
        /// <summary>
        /// Checked in the same order as TargetOvenTemperature: empty, then more than one decimal
        /// place, then outside 20 to 200; only a passing value is stored and sent to the gas flow
        /// test.
        /// </summary>
        public float? TargetFlowRate
        {
            get => targetFlowRate;
            set
            {
                if (!value.HasValue)
                    throw new ArgumentException(Text.ArgumentExceptionEmptyFieldNotAllowed);
                var CountOfDecimalPlaces = BitConverter.GetBytes(decimal.GetBits((decimal)value.Value)[3])[2];
                if (CountOfDecimalPlaces > 1)
                    throw new ArgumentException(string.Format(Text.MaxDecimalPlacesAllowed, 1));

                if (value < 20 || value > 200) throw new ArgumentException(string.Format(InMotionText.GasFlowMustBeBetween, 20, 200));
                targetFlowRate = value;
                RaisePropertyChanged(nameof(TargetFlowRate));
            }
        }

        bool _hasAirPump = false;

        public bool HasAirPump
        {
            get { return _hasAirPump; }
            private set
            {
                _hasAirPump = value;
                RaisePropertyChanged(nameof(HasAirPump));
            }
        }

        bool _hasGasFlowTest = false;

        public bool HasGasFlowTest
        {
            get { return _hasGasFlowTest; }
            private set
            {
                _hasGasFlowTest = value;
                RaisePropertyChanged(nameof(HasGasFlowTest));
            }
        }

        /// <summary>
        /// Written from the UI path and from the polling loop's thread-pool task, so change
        /// notifications for it can come from either thread.
        /// </summary>
        public KfManTestsState ActKfManTestsState
        {
            get => _actKfManTestsState;
            private set
            {
                _actKfManTestsState = value;
                RaisePropertyChanged(nameof(ActKfManTestsState));

            }
        }

        #endregion

        /// <summary>
        /// Acts as the second step of a two-click test: in AirPumpStartedState or
        /// StopValveStartedState it sends the armed command, and in any other state it resets the
        /// mechanics, marks the activity ReadyToFinish and finishes it.
        /// </summary>
        public async Task Proceed()
        {
            if (ActKfManTestsState == KfManTestsState.AirPumpStartedState)
            {
                await RunAirPumpAsync();
            }
            else if (ActKfManTestsState == KfManTestsState.StopValveStartedState)
            {
                await RunKfStopValveAsync();
            }
            else
            {
                await ResetMechanicsAsync();
                State = ChecklistActivityState.ReadyToFinish;
                await Finish();
            }
        }

        /// <summary>
        /// Restores the full list with N/A checked on every item and the last constructor flag true
        /// for all of them, using the component flags found during initialization.
        /// </summary>
        protected override void OnReset()
        {
            var itemList = new List<ChecklistItem>();
            itemList.Add(new ChecklistItem("", "OvenFanTest", InMotionText.CheckWhetherIsFanIsActivated, CreateOptions(ExecutorResult.NotAvailable), true));
            if (HasStopValve == true) itemList.Add(new ChecklistItem("", "StopValveTest", InMotionText.CheckIfYouCanNotifyTheValveActivationSound, CreateOptions(ExecutorResult.NotAvailable), true));
            if (HasHeatingTube == true) itemList.Add(new ChecklistItem("", "HeatingTubeTest", InMotionText.CheckIfYouCanNotifyTheTubeHeatingUpShort, CreateOptions(ExecutorResult.NotAvailable), true));
            if (HasAirPump == true) itemList.Add(new ChecklistItem("", "AirPumpTest", InMotionText.CheckIfYouCanNotifyThePumpActivity, CreateOptions(ExecutorResult.NotAvailable), true));
            itemList.Add(new ChecklistItem("", "OvenHeatingTest", InMotionText.IsTheActualOvenTemperatureInTolerance, CreateOptions(ExecutorResult.NotAvailable), true));
            if (HasAirPump == true || HasStopValve == true)
            {
                itemList.Add(new ChecklistItem("", "GasFlowTestTest", InMotionText.IsTheActualGasFlowInTolerance, CreateOptions(ExecutorResult.NotAvailable), true));
                HasGasFlowTest = true;
            }
            _items = itemList.ToArray();
        }

        /// <summary>
        /// Any change on a checklist item, such as the user picking Pass after stopping the fan,
        /// moves a finished test (any Done state) back to ReadyState before the base handler runs.
        /// </summary>
        protected override void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (ActKfManTestsState == KfManTestsState.AirPumpDoneState ||
                ActKfManTestsState == KfManTestsState.HeatingTubeDoneState ||
                ActKfManTestsState == KfManTestsState.OvenFanDoneState ||
                ActKfManTestsState == KfManTestsState.StopValveDoneState ||
                ActKfManTestsState == KfManTestsState.OvenTempTestDoneState ||
                ActKfManTestsState == KfManTestsState.GasFlowTestDoneState)
                ActKfManTestsState = KfManTestsState.ReadyState;

            base.Item_PropertyChanged(sender, e);
        }

        /// <summary>
        /// Shared driver for one device command: it puts the test back to N/A, enters the given
        /// state, runs the command and then moves to errorState on a non-zero error code or to
        /// endState otherwise. A success never marks Pass; the user picks the result, while a
        /// device error marks the item Failed and fills DeviceMessage.
        /// </summary>
        private async Task DoFunctionAsync(KfManTestsState state, string test, string errorText, InMotionMethods method, KfManTestsState errorState, KfManTestsState endState)
        {
            DeleteResult(test);
            ActKfManTestsState = state;

            inMotionService.InMotionError error = (inMotionService.InMotionError)await ExecuteMethod(method);

            // AddToErrorList ignores a zero error code, so only failures add a row.
            AddToErrorList(errorText, error);

            if (error.errorCode != 0)
            {
                DeviceMessage = error.errorMessage + " " + error.errorDetail;
                SetResult(ExecutorResult.Failed, test);
                ActKfManTestsState = errorState;
            }
            else
                ActKfManTestsState = endState;
        }

        /// <summary>
        /// Only arms the air pump test; no device command is sent until Proceed sees
        /// AirPumpStartedState and calls RunAirPumpAsync.
        /// </summary>
        public async Task StartAirPumpAsync()
        {
            DeleteResult("AirPumpTest");
            NewList("AirPumpTest");

            ActKfManTestsState = KfManTestsState.AirPumpStartedState;
            // Awaiting an already-completed task, so the method finishes synchronously.
            await Task.FromResult(0);
        }
        //Just running with second mouse click
        private async Task RunAirPumpAsync() { await DoFunctionAsync(KfManTestsState.AirPumpRunningState, "AirPumpTest", "AirPumpTest", InMotionMethods.StartKfAirPump, KfManTestsState.AirPumpFailedState, KfManTestsState.AirPumpRunningState); }
        /// <summary>
        /// On success the state becomes AirPumpDoneState, which the next checklist change turns
        /// back into ReadyState.
        /// </summary>
        public async Task StopAirPumpAsync() { await DoFunctionAsync(KfManTestsState.AirPumpStoppedState, "AirPumpTest", "AirPumpTest", InMotionMethods.StopKfAirPump, KfManTestsState.AirPumpFailedState, KfManTestsState.AirPumpDoneState); }

        /// <summary>
        /// The fan starts on the first call; success leaves the state in OvenFanRunningState until
        /// StopKfOvenFanAsync is called.
        /// </summary>
        public async Task StartKfOvenFanAsync()
        {
            DeleteResult("OvenFanTest");
            NewList("OvenFanTest");

            await DoFunctionAsync(KfManTestsState.OvenFanStartedState, "OvenFanTest", "OvenFanTest", InMotionMethods.StartKfOvenFan, KfManTestsState.OvenFanFailedState, KfManTestsState.OvenFanRunningState);
        }
        public async Task StopKfOvenFanAsync() { await DoFunctionAsync(KfManTestsState.OvenFanStoppedState, "OvenFanTest", "OvenFanTest", InMotionMethods.StopKfOvenFan, KfManTestsState.OvenFanFailedState, KfManTestsState.OvenFanDoneState); }

        public async Task StartKfHeatingTubeAsync()
        {
            DeleteResult("HeatingTubeTest");
            NewList("HeatingTubeTest");

            await DoFunctionAsync(KfManTestsState.HeatingTubeStartedState, "HeatingTubeTest", "HeatingTubeTest", InMotionMethods.StartKfHeatingTube, KfManTestsState.HeatingTubeFailedState,
                KfManTestsState.HeatingTubeRunningState);
        }

        public async Task StopKfHeatingTubeAsync() { await DoFunctionAsync(KfManTestsState.HeatingTubeStoppedState, "HeatingTubeTest", "HeatingTubeTest", InMotionMethods.StopKfHeatingTube, KfManTestsState.HeatingTubeFailedState, KfManTestsState.HeatingTubeDoneState); }

        /// <summary>
        /// Only arms the stop valve test; Proceed sends the start command on the next call while
        /// the state is StopValveStartedState.
        /// </summary>
        public async Task StartKfStopValveAsync()
        {
            DeleteResult("StopValveTest");
            NewList("StopValveTest");

            ActKfManTestsState = KfManTestsState.StopValveStartedState;
            await Task.FromResult(0);
        }
        //Just running with second mouse click
        private async Task RunKfStopValveAsync() { await DoFunctionAsync(KfManTestsState.StopValveStartedState, "StopValveTest", "StopValveTest", InMotionMethods.StartKfStopValve, KfManTestsState.StopValveFailedState, KfManTestsState.StopValveRunningState); }
        public async Task StopKfStopValveAsync() { await DoFunctionAsync(KfManTestsState.StopValveStoppedState, "StopValveTest", "StopValveTest", InMotionMethods.StopKfStopValve, KfManTestsState.StopValveFailedState, KfManTestsState.ReadyState); }

        /// <summary>
        /// The target oven temperature is passed to the device by ExecuteMethod for this method
        /// only.
        /// </summary>
        public async Task RunOvenTemperatureTestAsync()
        {
            DeleteResult("OvenHeatingTest");
            NewList("OvenHeatingTest");

            await DoFunctionAsync(KfManTestsState.OvenTempTestStartedState, "OvenHeatingTest", "OvenHeatingTest", InMotionMethods.RunOvenTemperatureTest, KfManTestsState.OvenTempTestFailedState,
                KfManTestsState.OvenTempTestRunningState);
        }

        /// <summary>
        /// This enters GasFlowTestRunningState both while the command runs and after it succeeds,
        /// so the polling loop watches for device errors throughout the test.
        /// </summary>
        public async Task RunGasFlowTestAsync()
        {
            DeleteResult("GasFlowTestTest");
            NewList("GasFlowTestTest");

            await DoFunctionAsync(KfManTestsState.GasFlowTestRunningState, "GasFlowTestTest", "GasFlowTestTest", InMotionMethods.RunGasFlowTest, KfManTestsState.GasFlowTestFailedState,
                KfManTestsState.GasFlowTestRunningState);
        }

        /// <summary>
        /// An empty test identifier matches no checklist item, so a failure changes no result; the
        /// error is still listed under the third argument's text.
        /// </summary>
        public async Task StopOvenAsync() { await DoFunctionAsync(KfManTestsState.OvenTempTestStoppedState, "", "StopOven", InMotionMethods.StopOven, KfManTestsState.OvenTempTestFailedState, KfManTestsState.OvenTempTestDoneState); }
        public async Task StopGasFlowTestAsync() { await DoFunctionAsync(KfManTestsState.GasFlowTestStoppedState, "", "StopOven", InMotionMethods.StopGasFlow, KfManTestsState.GasFlowTestFailedState, KfManTestsState.GasFlowTestDoneState); }
        /// <summary>
        /// Every exception is swallowed. If ExecuteMethod throws, the state returns to
        /// ReadyState.
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
            try
            {
                // The state is set first so the UI shows the reset while the command runs.
                ActKfManTestsState = KfManTestsState.ResetMechanicsState;

                string error = InMotionText.ResetMechanics;
                inMotionService.InMotionError errorObject = (inMotionService.InMotionError)await ExecuteMethod(InMotionMethods.ResetMechanics);

                AddToErrorList(error, errorObject);

                ActKfManTestsState = KfManTestsState.ReadyState;
            }
            catch (Exception)
            {
                ActKfManTestsState = KfManTestsState.ReadyState;
            }
        }

        /// <summary>
        /// Runs the device command on the thread pool and returns the executor's result, which
        /// callers cast to InMotionError. Only the oven temperature and gas flow tests pass a float
        /// target and use the shared communication object; every other method gets a new
        /// InMotionCommunication built from the core.
        /// </summary>
        async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
        {
            object executeMethodResult = null;
            if (inMotionMethod == InMotionMethods.RunOvenTemperatureTest)
                executeMethodResult = await Task.Run(async () => await new SynchronousExecutor(_inMotionCommunication, inMotionMethod, CancellationTokenSource) { FloatValue = TargetOvenTemperature }.Execute(), CancellationTokenSource.Token);
            else if (inMotionMethod == InMotionMethods.RunGasFlowTest)
                executeMethodResult = await Task.Run(async () => await new SynchronousExecutor(_inMotionCommunication, inMotionMethod, CancellationTokenSource) { FloatValue = TargetFlowRate }.Execute(), CancellationTokenSource.Token);
            else
                executeMethodResult = await Task.Run(async () => await new SynchronousExecutor(new InMotionCommunication(_core), inMotionMethod, CancellationTokenSource).Execute(), CancellationTokenSource.Token);

            return executeMethodResult;
        }

        #region [Set Result]

        /// <summary>Set test result in checkList
        /// </summary>
        private void SetResult(ExecutorResult result, string testIdentifier)
        {
            // Only checks the option whose result matches; it does not itself uncheck the other
            // options of that item.
            foreach (var item in Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (var option in item.Options)
                    {
                        if (option.RelatedResult == result)
                            option.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>Get result from checkList
        /// </summary>
        private ExecutorResult GetResult(string testIdentifier)
        {
            // Returns the first checked option of the matching item. If no item or option matches,
            // the result is NotAvailable.
            foreach (var item in Checklist)
            {
                // Items are compared by identifier, so an unknown identifier falls through every
                // item.
                if (item.Identifier == testIdentifier)
                {
                    foreach (var option in item.Options)
                    {
                        if (option.IsChecked == true) return option.RelatedResult;
                    }
                }
            }
            return ExecutorResult.NotAvailable;
        }

        /// <summary>Delete result checkList
        /// </summary>
        private void DeleteResult(string testIdentifier)
        {
            // Checks the option whose display name equals the N/A text, which puts the named test
            // back to "not available" before it is run again.
            foreach (var item in Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (var option in item.Options)
                    {
                        if (option.Name == Text.NA)
                            option.IsChecked = true;
                    }
                }
            }
        }

        #endregion

        #region [Background workers]

        /// <summary>
        /// Polls the device every given number of milliseconds until the token is cancelled. Device
        /// errors are fetched only while the air pump, stop valve or gas flow test is running, and
        /// each such error marks that test Failed; oven temperature and gas flow are read on every
        /// cycle.
        /// </summary>
        private void BackgroundWorker(int milliseconds, CancellationToken token)
        {
            // Captured on the calling thread so that the ErrorList additions below, which change
            // an observable collection, are sent back to that context.
            SynchronizationContext uiContext = SynchronizationContext.Current;
            Task.Run(async () =>
            {

                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        if (ActKfManTestsState == KfManTestsState.AirPumpRunningState ||
                            ActKfManTestsState == KfManTestsState.StopValveRunningState ||
                           ActKfManTestsState == KfManTestsState.GasFlowTestRunningState)
                        {

                            inMotionService.InMotionError error = await _inMotionCommunication.GetLastError(CancellationTokenSource.Token);
                            actErrorState = error;
                            // The three checks run in sequence, but the first match changes the
                            // state to a Failed state, so at most one of them applies per poll.
                            if (actErrorState.errorCode != 0)
                            {
                                if (ActKfManTestsState == KfManTestsState.AirPumpRunningState)
                                {
                                    // Send blocks until the context has run the addition, so the
                                    // row exists before the result and state change below.
                                    uiContext.Send(x => AddToErrorList("AirPumpTest", actErrorState), null);
                                    SetResult(ExecutorResult.Failed, "AirPumpTest");
                                    DeviceMessage = actErrorState.errorMessage + " " + actErrorState.errorDetail;
                                    ActKfManTestsState = KfManTestsState.AirPumpFailedState;
                                }

                                if (ActKfManTestsState == KfManTestsState.GasFlowTestRunningState)
                                {
                                    uiContext.Send(x => AddToErrorList("GasFlowTestTest", actErrorState), null);
                                    SetResult(ExecutorResult.Failed, "GasFlowTestTest");
                                    DeviceMessage = actErrorState.errorMessage + " " + actErrorState.errorDetail;
                                    ActKfManTestsState = KfManTestsState.GasFlowTestFailedState;
                                }

                                if (ActKfManTestsState == KfManTestsState.StopValveRunningState)
                                {
                                    uiContext.Send(x => AddToErrorList("StopValveTest", actErrorState), null);
                                    SetResult(ExecutorResult.Failed, "StopValveTest");
                                    DeviceMessage = actErrorState.errorMessage + " " + actErrorState.errorDetail;
                                    ActKfManTestsState = KfManTestsState.StopValveFailedState;
                                }
                            }
                        }

                        // Item1 of each reading is not inspected here; only the value is published
                        // to the bound properties.
                        Tuple<inMotionService.InMotionError, float> result;
                        result = await _inMotionCommunication.GetActOvenTemperature(token);
                        ActOvenTemperature = result.Item2;

                        result = await _inMotionCommunication.GetActGasFlowRate(token);
                        ActGasFlowRate = result.Item2;
                    }
                    catch (Exception)
                    {
                    }

                    // The delay sits outside the try block, so cancellation ends the loop through
                    // an exception from this delay rather than by looping again.
                    await Task.Delay(TimeSpan.FromMilliseconds(milliseconds), token);
                }
            }, token);
        }

        /// <summary>
        /// Adds one row per failed command with the test label, the code, and message, source and
        /// detail, where an empty string becomes "-". A zero error code adds nothing.
        /// </summary>
        private void AddToErrorList(string test, inMotionService.InMotionError error)
        {
            if (error.errorCode == 0)
                return;

            ErrorData = new InMotionTestError();

            ErrorData.ItemText1 = test;
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
            ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
            ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";
            ErrorList.Add(ErrorData);
        }

        #endregion

        /// <summary>
        /// Writes the record in a fixed order: start, software version row, results title and
        /// checklist table, remarks, an optional device-error section, then the part is appended
        /// and the record finished before the customer report entry is made.
        /// </summary>
        protected override void CreateRecord()
        {

            _recordService.StartRecord(GetType().FullName);

            var Result = new FormattedResult();

            Result.AppendTableRow(new TableRow() { Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion } });

            Result.AppendTitle(new Title { Key = "Base:Results" });
            this.AppendChecklistTable(Result);

            this.AppendRemarks(Result);

            // The error section and its title appear only if at least one failure was collected
            // during the session.
            if (ErrorList.Count > 0)
            {
                Result.AppendTitle(new Title { Key = "InMotion:DeviceErrorStatus" });
                // An exception while adding error rows is swallowed, so rows added before it stay
                // and the record is still finished.
                try
                {
                    foreach (IInMotionTestError item in ErrorList)
                        Result.AppendTableRow(new TableRow() { Values = new[] { item.ItemText1, InMotionText.Code + ": " + item.ItemText2, InMotionText.Message + ": " + item.ItemText3, InMotionText.Source + ": " + item.ItemText4, InMotionText.Detail + ": " + item.ItemText5 } });
                }
                catch { }
            }

            _recordService.AppendPart(Result);

            _recordService.FinishRecord();

            CreateCustomerReportEntry();
        }
    }
}
