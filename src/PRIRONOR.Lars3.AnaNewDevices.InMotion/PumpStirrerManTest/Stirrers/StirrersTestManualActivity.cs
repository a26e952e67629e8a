/*
 * Runs a manual checklist test of up to six stirrers on an InMotion instrument. Initialization
 * asks the device which stirrers are present, reads the instrument info, and sets every speed to
 * 50 and every type to TypeNotDefined; OnReset then builds one checklist item for each stirrer
 * flagged present. The view calls the Start/Stop methods, which store a per-stirrer state in
 * ActStirrersTestState; RunStirrerTestAsync turns that state into a device method, and DoTestAsync
 * runs it through ExecuteMethod, logs non-zero error codes in ErrorList and sets the state to
 * ReadyState or StirrerTestFailedState. Cancel and Proceed both run ResetMechanicsAsync before
 * continuing. CreateRecord writes the software version, the checklist with each stirrer's selected
 * type, the remarks and any device errors.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;
using JetBrains.Annotations;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using System;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Stirrers
{
    public class StirrersTestManualActivity : ChecklistActivity
    {
        /// <summary>
        /// Current step of the stirrer workflow; the view's converters enable the grid and show or
        /// hide it from this value.
        /// </summary>
        private StirrersTestState _actStirrersTestState = StirrersTestState.ReadyState;
        private readonly ICore _core;
        /// <summary>
        /// Holds the entry most recently built by AddToErrorList, which is also added to ErrorList.
        /// </summary>
        private IInMotionTestError ErrorData;
        /// <summary>
        /// Replaced on every OnReset; Checklist, DeleteResult and AppendChecklistTable all read
        /// this array.
        /// </summary>
        private ChecklistItem[] _items;
        public readonly ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
        /// <summary>
        /// Gets one entry for each device call that returned a non-zero error code; CreateRecord
        /// prints them under a device error title.
        /// </summary>
        public readonly ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
        private readonly IInMotionCommunication _inMotionCommunication;
        IRecordService _recordService;
        private InMotionInstrumentInfo _instrumentInfo;
        /// <summary>
        /// Holds every StirrerTypes value in declaration order, as choices for the per-stirrer type
        /// selection.
        /// </summary>
        public readonly ObservableCollection<StirrerTypes> StirrerTypeCollection = new ObservableCollection<StirrerTypes>(Enum.GetValues(typeof(StirrerTypes)).Cast<StirrerTypes>().ToList());

        /// <summary>
        /// Set from the device's presence query in OnInitializeAsync; OnReset adds a checklist item
        /// only for stirrers flagged true.
        /// </summary>
        private bool _hasStirrer1;
        private bool _hasStirrer2;
        private bool _hasStirrer3;
        private bool _hasStirrer4;
        private bool _hasStirrer5;
        private bool _hasStirrer6;

        /// <summary>
        /// Read by position in GetKeyString, so stirrer 1 maps to index 0 through stirrer 6 at
        /// index 5.
        /// </summary>
        private StirrerTypes _selectedStirrerType1;
        private StirrerTypes _selectedStirrerType2;
        private StirrerTypes _selectedStirrerType3;
        private StirrerTypes _selectedStirrerType4;
        private StirrerTypes _selectedStirrerType5;
        private StirrerTypes _selectedStirrerType6;
        /// <summary>
        /// Filled with the device's error message and detail when a stirrer call fails.
        /// </summary>
        private string _deviceMessage;

        /// <summary>
        /// Gets the checklist options.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public override string Name => InMotionText.StirrerTestTitleManual;

        /// <summary>
        /// Creates the options.
        /// </summary>
        /// <returns>The options.</returns>
        private static IChecklistItemOption[] CreateOptions()
        {
            // Builds new option objects on each call, so every checklist item gets its own set and
            // checking an option on one item leaves the others unchanged; NA starts checked, so
            // each item has a checked option before the operator answers.
            return new []
            {
                new ChecklistItemOption 
                { 
                    Name = Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed 
                },
                new ChecklistItemOption 
                { 
                    Name = Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed 
                },
                new ChecklistItemOption 
                { 
                    Name = Text.NA, RelatedResult = ExecutorResult.NotAvailable, IsChecked = true 
                }
            };
        }

        /// <summary>
        /// Gets the checklist items.
        /// </summary>
        public override IEnumerable<IChecklistItem> Checklist => _items;

     

        public string DeviceMessage
        {
            get { return _deviceMessage; }
            set
            {
                _deviceMessage = value;
                RaisePropertyChanged(nameof(DeviceMessage));
            }
        }
        /// <summary>
        /// The setter is private: only this class moves the workflow, and each change raises
        /// PropertyChanged so bound converters run again.
        /// </summary>
        public StirrersTestState ActStirrersTestState
        {
            get
            {
                return _actStirrersTestState;
            }
            private set
            {
                _actStirrersTestState = value;
                RaisePropertyChanged(nameof(ActStirrersTestState));
            }
        }
        /// <summary>
        /// Set only during initialization; the view can read these flags but not change them.
        /// </summary>
        public bool HasStirrer1
        {
            get
            {
                return _hasStirrer1;
            }
            private set
            {
                _hasStirrer1 = value;
                RaisePropertyChanged(nameof(HasStirrer1));
            }
        }
        public bool HasStirrer2
        {
            get
            {
                return _hasStirrer2;
            }
            private set
            {
                _hasStirrer2 = value;
                RaisePropertyChanged(nameof(HasStirrer2));
            }
        }
        public bool HasStirrer3
        {
            get
            {
                return _hasStirrer3;
            }
            private set
            {
                _hasStirrer3 = value;
                RaisePropertyChanged(nameof(HasStirrer3));
            }
        }
        public bool HasStirrer4
        {
            get
            {
                return _hasStirrer4;
            }
            private set
            {
                _hasStirrer4 = value;
                RaisePropertyChanged(nameof(HasStirrer4));
            }
        }
        public bool HasStirrer5
        {
            get
            {
                return _hasStirrer5;
            }
            private set
            {
                _hasStirrer5 = value;
                RaisePropertyChanged(nameof(HasStirrer5));
            }
        }
        public bool HasStirrer6
        {
            get
            {
                return _hasStirrer6;
            }
            private set
            {
                _hasStirrer6 = value;
                RaisePropertyChanged(nameof(HasStirrer6));
            }
        }

        /// <summary>
        /// Public setters let the view store the operator's type choice; the value ends up in the
        /// record next to the matching checklist item.
        /// </summary>
        public StirrerTypes SelectedStirrerType1
        {
            get
            {
                return _selectedStirrerType1;
            }
            set
            {
                _selectedStirrerType1 = value;
                RaisePropertyChanged(nameof(SelectedStirrerType1));
            }
        }
        public StirrerTypes SelectedStirrerType2
        {
            get
            {
                return _selectedStirrerType2;
            }
            set
            {
                _selectedStirrerType2 = value;
                RaisePropertyChanged(nameof(SelectedStirrerType2));
            }
        }
        public StirrerTypes SelectedStirrerType3
        {
            get
            {
                return _selectedStirrerType3;
            }
            set
            {
                _selectedStirrerType3 = value;
                RaisePropertyChanged(nameof(SelectedStirrerType3));
            }
        }
        public StirrerTypes SelectedStirrerType4
        {
            get
            {
                return _selectedStirrerType4;
            }
            set
            {
                _selectedStirrerType4 = value;
                RaisePropertyChanged(nameof(SelectedStirrerType4));
            }
        }
        public StirrerTypes SelectedStirrerType5
        {
            get
            {
                return _selectedStirrerType5;
            }
            set
            {
                _selectedStirrerType5 = value;
                RaisePropertyChanged(nameof(SelectedStirrerType5));
            }
        }
        public StirrerTypes SelectedStirrerType6
        {
            get
            {
                return _selectedStirrerType6;
            }
            set
            {
                _selectedStirrerType6 = value;
                RaisePropertyChanged(nameof(SelectedStirrerType6));
            }
        }

        /// <summary>
        /// Marks the checklist finished, then stops the mechanics before Finish; because
        /// ResetMechanicsAsync catches its own exceptions, Finish is still reached when the reset
        /// fails.
        /// </summary>
        public async Task Proceed()
        {
            State = ChecklistActivityState.Finished;
            await ResetMechanicsAsync();
            await Finish();
        }

        #region StirrerControls
        private uint? stirrer1Speed;
        /// <summary>
        /// The value is checked before it is stored: if TestStirrerSpeed throws, the old speed is
        /// kept and no change is raised. For example, setting 150 throws MaxValueIs100 and
        /// stirrer1Speed keeps its previous value.
        /// </summary>
        public uint? Stirrer1Speed
        {
            get { return stirrer1Speed; }
            set
            {
                TestStirrerSpeed(value);
                stirrer1Speed = value;
                RaisePropertyChanged(nameof(Stirrer1Speed));
            }
        }

        private uint? stirrer2Speed;
        public uint? Stirrer2Speed
        {
            get { return stirrer2Speed; }
            set
            {
                TestStirrerSpeed(value);
                stirrer2Speed = value;
                RaisePropertyChanged(nameof(Stirrer2Speed));
            }
        }

        private uint? stirrer3Speed;
        public uint? Stirrer3Speed
        {
            get { return stirrer3Speed; }
            set
            {
                TestStirrerSpeed(value);
                stirrer3Speed = value;
                RaisePropertyChanged(nameof(Stirrer3Speed));
            }
        }
        private uint? stirrer4Speed;
        public uint? Stirrer4Speed
        {
            get { return stirrer4Speed; }
            set
            {
                TestStirrerSpeed(value);
                stirrer4Speed = value;
                RaisePropertyChanged(nameof(Stirrer4Speed));
            }
        } 

        private uint? stirrer5Speed;
        public uint? Stirrer5Speed
        {
            get { return stirrer5Speed; }
            set
            {
                TestStirrerSpeed(value);
                stirrer5Speed = value;
                RaisePropertyChanged(nameof(Stirrer5Speed));
            }
        }

        private uint? stirrer6Speed;
        public uint? Stirrer6Speed
        {
            get { return stirrer6Speed; }
            set
            {
                TestStirrerSpeed(value);
                stirrer6Speed = value;
                RaisePropertyChanged(nameof(Stirrer6Speed));
            }
        }

        /// <summary>
        /// Allows 0 to 100: null is rejected, uint already rules out negatives, and anything above
        /// 100 is rejected. For example, 100 passes and 101 throws.
        /// </summary>
        private void TestStirrerSpeed(uint? value)
        {
            if (!value.HasValue)
            {
                throw new ArgumentException(InMotionText.CannotBeEmptyOrHaveADecimalPlace);
            }

            if (value > 100)
            {
                throw new ArgumentException(InMotionText.MaxValueIs100);
            }
        }
        #endregion

        /// <summary>
        /// The Index strings "0" to "5" are fixed per stirrer, not counted among the present ones,
        /// because AppendChecklistTable parses them to choose the stirrer type. For example, with
        /// only stirrer 3 present the list holds one item with index "2", which maps to
        /// SelectedStirrerType3. The identifiers "Stirrer1Test" to "Stirrer6Test" must match those
        /// in RunStirrerTestAsync for DeleteResult to find the item.
        /// </summary>
        protected override void OnReset()
        {
            var checklistItems = new List<ChecklistItem>();

            if (HasStirrer1)
            {
                checklistItems.Add(new ChecklistItem("0", "Stirrer1Test", "InMotion:Stirrer1CheckIfYouCanNotifyThePumpActivity", CreateOptions(), true));
            }
            if (HasStirrer2)
            {
                checklistItems.Add(new ChecklistItem("1", "Stirrer2Test", "InMotion:Stirrer2CheckIfYouCanNotifyThePumpActivity", CreateOptions(), true));
            }
            if (HasStirrer3)
            {
                checklistItems.Add(new ChecklistItem("2", "Stirrer3Test", "InMotion:Stirrer3CheckIfYouCanNotifyThePumpActivity", CreateOptions(), true));
            }
            if (HasStirrer4)
            {
                checklistItems.Add(new ChecklistItem("3", "Stirrer4Test", "InMotion:Stirrer4CheckIfYouCanNotifyThePumpActivity", CreateOptions(), true));
            }
            if (HasStirrer5)
            {
                checklistItems.Add(new ChecklistItem("4", "Stirrer5Test", "InMotion:Stirrer5CheckIfYouCanNotifyThePumpActivity", CreateOptions(), true));
            }
            if (HasStirrer6)
            {
                checklistItems.Add(new ChecklistItem("5", "Stirrer6Test", "InMotion:Stirrer6CheckIfYouCanNotifyThePumpActivity", CreateOptions(), true));
            }

            _items = checklistItems.ToArray();

            base.OnReset();
        }
        #region CTOR

        /// <summary>
        /// The activity starts in the Started checklist state; the record service is kept for
        /// CreateRecord.
        /// </summary>
        public StirrersTestManualActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
        }
        #endregion

        /// <summary>
        /// Stops the mechanics before base cancellation; the reset catches its own exceptions, so
        /// the base call always runs.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            await ResetMechanicsAsync();
            await base.OnCancelAsync();
        }

        /// <summary>
        /// Waits one second, honoring the given token, before the presence queries. The presence
        /// queries use the activity's CancellationTokenSource, while the delay and the instrument
        /// info call use the token passed in.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await Task.Delay(1000, cancellationToken);

            HasStirrer1 = await _inMotionCommunication.IsStirrerPresentAsync(CancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer1);
            HasStirrer2 = await _inMotionCommunication.IsStirrerPresentAsync(CancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer2);
            HasStirrer3 = await _inMotionCommunication.IsStirrerPresentAsync(CancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer3);
            HasStirrer4 = await _inMotionCommunication.IsStirrerPresentAsync(CancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer4);
            HasStirrer5 = await _inMotionCommunication.IsStirrerPresentAsync(CancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer5);
            HasStirrer6 = await _inMotionCommunication.IsStirrerPresentAsync(CancellationTokenSource.Token, EInMotionStirrer.EInMotionStirrer6);

            // Kept for CreateRecord, which writes its software version into the record.
            _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);
            // The speeds go through the property setters and are validated there; 50 is within 0
            // to 100, so none of them throws.
            Stirrer1Speed = 50;
            Stirrer2Speed = 50;
            Stirrer3Speed = 50;
            Stirrer4Speed = 50;
            Stirrer5Speed = 50;
            Stirrer6Speed = 50;

            SelectedStirrerType1 = StirrerTypes.TypeNotDefined;
            SelectedStirrerType2 = StirrerTypes.TypeNotDefined;
            SelectedStirrerType3 = StirrerTypes.TypeNotDefined;
            SelectedStirrerType4 = StirrerTypes.TypeNotDefined;
            SelectedStirrerType5 = StirrerTypes.TypeNotDefined;
            SelectedStirrerType6 = StirrerTypes.TypeNotDefined;

            await base.OnInitializeAsync(cancellationToken);
        }

        [UsedImplicitly]
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// Activation stops with ConnectionRequiredException unless the core reports Connected, and
        /// the base activation is skipped in that case.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Shows the running state, waits 300 ms, then calls the device. Run and Stop methods
        /// return a bool that is turned into error code 0 (true) or 1 (false). Any other method is
        /// expected to return InMotionPumpResults, and its own error is used. A zero code ends in
        /// ReadyState; any other code sets DeviceMessage and ends in errorState.
        /// </summary>
        private async Task DoTestAsync(StirrersTestState state, string errorText, InMotionMethods method, StirrersTestState errorState, uint? speed = 0)
        {
            ActStirrersTestState = state;
            // The delay uses the activity's token, so cancelling the activity also stops a waiting
            // device call.
            await Task.Delay(300, CancellationTokenSource.Token);

            InMotionError inMotionError = new InMotionError();
            if (method == InMotionMethods.RunStirrer1 || method == InMotionMethods.RunStirrer2 || method == InMotionMethods.RunStirrer3 ||
                method == InMotionMethods.RunStirrer4 || method == InMotionMethods.RunStirrer5 || method == InMotionMethods.RunStirrer6 ||
                method == InMotionMethods.StopStirrer1 || method == InMotionMethods.StopStirrer2 || method == InMotionMethods.StopStirrer3 ||
                method == InMotionMethods.StopStirrer4 || method == InMotionMethods.StopStirrer5 || method == InMotionMethods.StopStirrer6)
            {
                // For stirrer run and stop methods the executor's result is cast to bool, so it
                // has to be a boxed bool.
                if ((bool)(await ExecuteMethod(method, speed)))
                {
                    inMotionError.errorCode = 0;
                }
                else
                {
                    inMotionError.errorCode = 1;
                }
            }
            else
            {
                // Any method outside the twelve stirrer run and stop methods goes here, and its
                // result has to be an InMotionPumpResults.
                inMotionError = ((InMotionPumpResults)(await ExecuteMethod(method, speed))).error;
            }

            // Entries with error code 0 are dropped inside AddToErrorList, so only failures reach
            // the record.
            AddToErrorList(errorText, inMotionError);

            if (inMotionError.errorCode == 0)
            {
                ActStirrersTestState = StirrersTestState.ReadyState;
            }
            else
            {
                // Joins the message and the detail with one space, for example "Timeout" and
                // "axis" give "Timeout axis".
                DeviceMessage = inMotionError.errorMessage + " " + inMotionError.errorDetail;
                ActStirrersTestState = errorState;
            }
        }

        /// <summary>
        /// The state has to be set before RunStirrerTestAsync, because that method picks the device
        /// command from ActStirrersTestState; the stirrer's current speed is passed along.
        /// </summary>
        public async Task StartStirrer1TestAsync()
        {
            ActStirrersTestState = StirrersTestState.Stirrer1TestStartedState;
            await RunStirrerTestAsync(Stirrer1Speed);
        }
        public async Task StartStirrer2TestAsync()
        {
            ActStirrersTestState = StirrersTestState.Stirrer2TestStartedState;
            await RunStirrerTestAsync(Stirrer2Speed);
        }
        public async Task StartStirrer3TestAsync()
        {
            ActStirrersTestState = StirrersTestState.Stirrer3TestStartedState;
            await RunStirrerTestAsync(Stirrer3Speed);
        }
        public async Task StartStirrer4TestAsync()
        {
            ActStirrersTestState = StirrersTestState.Stirrer4TestStartedState;
            await RunStirrerTestAsync(Stirrer4Speed);
        }
        public async Task StartStirrer5TestAsync()
        {
            ActStirrersTestState = StirrersTestState.Stirrer5TestStartedState;
            await RunStirrerTestAsync(Stirrer5Speed);
        }
        public async Task StartStirrer6TestAsync()
        {
            ActStirrersTestState = StirrersTestState.Stirrer6TestStartedState;
            await RunStirrerTestAsync(Stirrer6Speed);
        }

        /// <summary>
        /// Stop calls pass speed 0 and rely on the StopStirrerN state to choose the stop command.
        /// </summary>
        public async Task StopStirrer1Async()
        {
            ActStirrersTestState = StirrersTestState.StopStirrer1StartedState;
            await RunStirrerTestAsync(0);
        }
        public async Task StopStirrer2Async()
        {
            ActStirrersTestState = StirrersTestState.StopStirrer2StartedState;
            await RunStirrerTestAsync(0);
        }
        public async Task StopStirrer3Async()
        {
            ActStirrersTestState = StirrersTestState.StopStirrer3StartedState;
            await RunStirrerTestAsync(0);
        }
        public async Task StopStirrer4Async()
        {
            ActStirrersTestState = StirrersTestState.StopStirrer4StartedState;
            await RunStirrerTestAsync(0);
        }
        public async Task StopStirrer5Async()
        {
            ActStirrersTestState = StirrersTestState.StopStirrer5StartedState;
            await RunStirrerTestAsync(0);
        }
        public async Task StopStirrer6Async()
        {
            ActStirrersTestState = StirrersTestState.StopStirrer6StartedState;
            await RunStirrerTestAsync(0);
        }

        /// <summary>
        /// Maps the state set by a Start or Stop method to a device method. Start states also reset
        /// that stirrer's checklist answer to NA, so a new run needs a new pass or fail choice. Any
        /// other state leaves the method at Idle, which DoTestAsync sends down its pump-results
        /// branch.
        /// </summary>
        private async Task RunStirrerTestAsync(uint? speed = 0)
        {
            // Assigned only in the start cases, where it names the checklist item to reset.
            string identifier;
            InMotionMethods method = InMotionMethods.Idle;

            switch (ActStirrersTestState)
            {
                case StirrersTestState.Stirrer1TestStartedState:
                    identifier = "Stirrer1Test";
                    DeleteResult(identifier);
                    method = InMotionMethods.RunStirrer1;
                    break;
                case StirrersTestState.Stirrer2TestStartedState:
                    identifier = "Stirrer2Test";
                    DeleteResult(identifier);
                    method = InMotionMethods.RunStirrer2;
                    break;
                case StirrersTestState.Stirrer3TestStartedState:
                    identifier = "Stirrer3Test";
                    DeleteResult(identifier);
                    method = InMotionMethods.RunStirrer3;
                    break;
                case StirrersTestState.Stirrer4TestStartedState:
                    identifier = "Stirrer4Test";
                    DeleteResult(identifier);
                    method = InMotionMethods.RunStirrer4;
                    break;
                case StirrersTestState.Stirrer5TestStartedState:
                    identifier = "Stirrer5Test";
                    DeleteResult(identifier);
                    method = InMotionMethods.RunStirrer5;
                    break;
                case StirrersTestState.Stirrer6TestStartedState:
                    identifier = "Stirrer6Test";
                    DeleteResult(identifier);
                    method = InMotionMethods.RunStirrer6;
                    break;
                case StirrersTestState.StopStirrer1StartedState:
                    method = InMotionMethods.StopStirrer1;
                    break;
                case StirrersTestState.StopStirrer2StartedState:
                    method = InMotionMethods.StopStirrer2;
                    break;
                case StirrersTestState.StopStirrer3StartedState:
                    method = InMotionMethods.StopStirrer3;
                    break;
                case StirrersTestState.StopStirrer4StartedState:
                    method = InMotionMethods.StopStirrer4;
                    break;
                case StirrersTestState.StopStirrer5StartedState:
                    method = InMotionMethods.StopStirrer5;
                    break;
                case StirrersTestState.StopStirrer6StartedState:
                    method = InMotionMethods.StopStirrer6;
                    break;
            }
            // Every stirrer call shares the running and failed states; MessageFromDevice labels
            // the ErrorList entry for a failed call.
            await DoTestAsync(StirrersTestState.StirrerTestRunningState, InMotionText.MessageFromDevice, method, StirrersTestState.StirrerTestFailedState, speed);
        }

        /// <summary>
        /// Exceptions are swallowed so that cancel and proceed always continue; on failure the
        /// state returns to ReadyState, so the grid stays shown in the view.
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
            // Unlike the stirrer calls, the reset result is cast directly to InMotionError, and a
            // non-zero code is logged under the ResetMechanics text.
            try
            {
                // IsGridVisibleConverter collapses the grid while this state is active.
                ActStirrersTestState = StirrersTestState.ResetMechanicsState;
                string errorText = InMotionText.ResetMechanics;
                object inMotionError = (await ExecuteMethod(InMotionMethods.ResetMechanics, 0));

                AddToErrorList(errorText, (InMotionError)inMotionError);

                ActStirrersTestState = StirrersTestState.ReadyState;
            }
            catch (Exception)
            {
                ActStirrersTestState = StirrersTestState.ReadyState;
            }
        }

        /// <summary>
        /// Builds a new SynchronousExecutor with a new InMotionCommunication over _core for each
        /// call and runs it on the thread pool with the activity's token. The type of the returned
        /// object depends on the method, and callers cast it.
        /// </summary>
        private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod, uint? speed = 0)
        {
            return await Task.Run(async () => await (new SynchronousExecutor(new InMotionCommunication(_core), inMotionMethod, CancellationTokenSource).Execute(speed)), CancellationTokenSource.Token);
        }

        /// <summary>
        /// Resets one item to NA by finding the option whose display name equals Text.NA, the name
        /// CreateOptions gives that option. An identifier that no item has changes nothing.
        /// </summary>
        private void DeleteResult(string testIdentifier)
        {
            foreach (var listItem in Checklist)
            {
                if (listItem.Identifier == testIdentifier)
                {
                    foreach (var listItemOption in listItem.Options)
                    {
                        if (listItemOption.Name==Text.NA)
                        {
                            listItemOption.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Code 0 returns early without adding an entry. Empty message, source or detail texts are
        /// stored as "-"; for example, code 3 with an empty message stores "3" and "-".
        /// </summary>
        private void AddToErrorList(string test, InMotionError error)
        {
            if (error.errorCode == 0)
            {
                return;
            }

            ErrorData = new InMotionTestError();
            ErrorData.ItemText1 = test;
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
            ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
            ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";

            ErrorList.Add(ErrorData);
        }

        /// <summary>
        /// Writes the record in a fixed order: start with the full type name, software version row,
        /// Results title, checklist table, remarks, the optional device error section, then append
        /// and finish.
        /// </summary>
        protected override void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);

            FormattedResult results = new FormattedResult() ;

            //software Version
            results.AppendTableRow(new TableRow { Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion } });

            //raw results
            var title = new Title { Key = "Base:Results" };
            results.AppendTitle(title);

            AppendChecklistTable(results);
            AppendRemarks(results);

            // The error section appears only when at least one device call failed; each row holds
            // the test label followed by code, message, source and detail, each with its localized
            // prefix.
            if (ErrorList.Count > 0)
            {
                title = new Title { Key = "InMotion:DeviceErrorStatus" };
                results.AppendTitle(title);
                try
                {
                    foreach (var result in ErrorList)
                    {
                        TableRow rowContent;
                        rowContent = new TableRow { Values = new[] { result.ItemText1, InMotionText.Code + ": " + result.ItemText2, InMotionText.Message + ": " + result.ItemText3, InMotionText.Source + ": " + result.ItemText4, InMotionText.Detail + ": " + result.ItemText5 } };
                        results.AppendTableRow(rowContent);
                    }
                }
                catch (Exception)
                {
                }
            }

            _recordService.AppendPart(results);
            _recordService.FinishRecord(null);
        }

        /// <summary>
        /// Index 0 to 5 selects SelectedStirrerType1 to SelectedStirrerType6; any other index makes
        /// the list indexer throw ArgumentOutOfRangeException.
        /// </summary>
        private string GetKeyString(int index)
        {
            var list = new List<StirrerTypes>() { SelectedStirrerType1, SelectedStirrerType2, SelectedStirrerType3, SelectedStirrerType4, SelectedStirrerType5, SelectedStirrerType6 };
            return EnumToTranslatableKey.GetKey(list[index]);
        }

        /// <summary>
        /// Writes one parameter per item that has options: its text key, the translatable key of
        /// the stirrer type chosen through the item's Index, and the NameKey of the first checked
        /// option. First throws if no option is checked; NA starts checked.
        /// </summary>
        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            foreach (var item in Checklist)
            {
                if (item.Options.Any())
                {
                    formattedResult.AppendParameter(new ChecklistWithAdditionalTextParameter
                    {
                        Key = item.TextKey,
                        KeyAdditional = GetKeyString(int.Parse(item.Index)),
                        Value = item.Options.First(option => option.IsChecked).NameKey
                    });
                }
            }
        }
    }
}
