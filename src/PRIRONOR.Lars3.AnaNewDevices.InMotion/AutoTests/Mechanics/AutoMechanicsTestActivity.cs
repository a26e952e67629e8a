/*
 * Runs the instrument's automatic mechanics tests (rack, tower A and B, arm A and B) as a
 * checklist activity and records the outcome. Initialization asks the instrument which units and
 * function boards are present. OnReset turns the present units into checklist items whose
 * identifiers match the strings the AutoOp methods pass to DoTestAsync. DoTestAsync runs one
 * instrument call through ExecuteMethod, ticks Pass or Fail, logs nonzero error codes into
 * ErrorList and moves ActAutoMechanicsTestState, which the view's converters read. Mechanics are
 * reset on activation, cancel and Proceed, and CreateRecord writes the version, the checklist and
 * the errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using EInMotionTower = inMotionService.EInMotionTower;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Mechanics
{
    public class AutoMechanicsTestActivity : InMotionChecklistBaseActivity
    {
        private readonly ICore _core;

        /// <summary>
        /// Holds the error entry being built; AddToErrorList replaces it on each call before adding
        /// it to ErrorList.
        /// </summary>
        private IInMotionTestError ErrorData;
        /// <summary>
        /// Built by OnReset from the Has* flags and returned by Checklist; SetResult and
        /// DeleteResult walk it, so they depend on OnReset having run.
        /// </summary>
        private ChecklistItem[] _items;
        private readonly IInMotionCommunication _inMotionCommunication;
        private IRecordService _recordService;


        /// <summary>
        /// Fetched during initialization; CreateRecord reads its softwareVersion for the first row
        /// of the record.
        /// </summary>
        private InMotionInstrumentInfo _instrumentInfo;


        private bool _hasArmA;
        private bool _hasArmB;
        private bool _hasTowerA;
        private bool _hasTowerB;
        /// <summary>
        /// When neither function board is present, a rack that is present blocks every test except
        /// the rack test (see DoTestAsync).
        /// </summary>
        private bool HasKfFunctionBoard;
        private bool HasPxFunctionBoard;

        private AutoMechanicsTestState _actAutoMechanicsTestState = AutoMechanicsTestState.ReadyState;

        private bool _hasRack;

        /// <summary>
        /// Each read builds a new option array through CreateOptions.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public override string Name => InMotionText.MechanicsTestsTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        private string _deviceMessage;

        public ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
        public readonly ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();

        /// <summary>
        /// Returns Pass, Fail and N/A options with N/A checked. Every call makes new option
        /// objects, so each checklist item built in OnReset owns its own options, and checking one
        /// item leaves the others untouched.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[3]
            {
                new ChecklistItemOption
                {
                    Name = Text.ChecklistResultPass,
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption
                {
                    Name = Text.ChecklistResultFail,
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption
                {
                    Name = Text.NA,
                    RelatedResult = ExecutorResult.NotAvailable,
                    IsChecked = true
                }
            };
        }

        /// <summary>
        /// Holds instrument or exception text for the failed states; DoTestAsync sets it before
        /// switching to such a state.
        /// </summary>
        public string DeviceMessage
        {
            get => _deviceMessage;
            set
            {
                _deviceMessage = value;
                RaisePropertyChanged("DeviceMessage");
            }
        }

        public bool HasArmA
        {
            get => _hasArmA;
            set
            {
                _hasArmA = value;
                RaisePropertyChanged("HasArmA");
            }
        }
        public bool HasArmB
        {
            get => _hasArmB;
            set
            {
                _hasArmB = value;
                RaisePropertyChanged("HasArmB");
            }
        }
        public bool HasTowerA
        {
            get => _hasTowerA;
            set
            {
                _hasTowerA = value;
                RaisePropertyChanged("HasTowerA");
            }
        }
        public bool HasTowerB
        {
            get => _hasTowerB;
            set
            {
                _hasTowerB = value;
                RaisePropertyChanged("HasTowerB");
            }
        }
        /// <summary>
        /// Set only during initialization from the rack-drive query; OnReset adds the RackTest item
        /// only when it is true.
        /// </summary>
        public bool HasRack
        {
            get => _hasRack;
            private set
            {
                _hasRack = value;
                RaisePropertyChanged("HasRack");
            }
        }

        /// <summary>
        /// Every change raises PropertyChanged for bindings; the converters in this folder map its
        /// values to enabled and visible flags.
        /// </summary>
        public AutoMechanicsTestState ActAutoMechanicsTestState
        {
            get { return _actAutoMechanicsTestState; }
            set
            {
                _actAutoMechanicsTestState = value;
                RaisePropertyChanged("ActAutoMechanicsTestState");
            }
        }

        /// <summary>
        /// From RackTestDoneState, Proceed only returns to ReadyState and does not finish.
        /// Otherwise it resets the mechanics, ignoring any failure, then marks the activity
        /// ReadyToFinish and finishes it.
        /// </summary>
        public async Task Proceed()
        {
            if (ActAutoMechanicsTestState == AutoMechanicsTestState.RackTestDoneState)
            {
                ActAutoMechanicsTestState = AutoMechanicsTestState.ReadyState;
                return ;
            }

            try
            {
                await ResetMechanicsAsync();
            }
            catch (Exception)
            {
            }
            State = ChecklistActivityState.ReadyToFinish;
            await Finish();
        }

        /// <summary>
        /// Adds one item per present unit, in the order rack, tower A, tower B, arm A, arm B; with
        /// no units present the checklist is empty. Identifiers must match the test strings in the
        /// AutoOp methods, or results are never ticked. The error list is cleared before
        /// base.OnReset runs.
        /// </summary>
        protected override void OnReset()
        {
            var checklistItems = new List<ChecklistItem>();
            if (HasRack)
            { 
                checklistItems.Add(new ChecklistItem("", "RackTest", "InMotion:RackTestResultReturnedFromInstrument", CreateOptions()));
            }

            if (HasTowerA )
            { 
                checklistItems.Add(new ChecklistItem("", "TowerATest", "InMotion:TowerATestResultReturnedFromInstrument", CreateOptions()));
            }
            if (HasTowerB)
            {
                checklistItems.Add(new ChecklistItem("", "TowerBTest", "InMotion:TowerBTestResultReturnedFromInstrument", CreateOptions()));
            }
            if (HasArmA)
            { 
                checklistItems.Add(new ChecklistItem("", "ArmATest", "InMotion:ArmATestResultReturnedFromInstrument", CreateOptions()));
            }
            if (HasArmB )
            {
                checklistItems.Add(new ChecklistItem("", "ArmBTest", "InMotion:ArmBTestResultReturnedFromInstrument", CreateOptions()));
            }
            _items = checklistItems.ToArray();
            ErrorList.Clear();
            base.OnReset();
        }

        /// <summary>
        /// The base starts in ChecklistActivityState.Started; the record service is kept for
        /// CreateRecord.
        /// </summary>
        public AutoMechanicsTestActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
        }
        
        /// <summary>
        /// Reset failures are swallowed, so cancelling always reaches base.OnCancelAsync.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            try
            {
                await ResetMechanicsAsync();
            }
            catch (Exception)
            {
            }
            await base.OnCancelAsync();
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// The queries run one after another. The hardware queries use the activity's own
        /// CancellationTokenSource token; only the instrument info query uses the token passed in.
        /// All Has* flags are set before base.OnInitializeAsync is awaited.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            HasArmA = await _inMotionCommunication.IsArmAvailable(CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA);
            HasArmB = await _inMotionCommunication.IsArmAvailable(CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB);
            HasTowerA = await _inMotionCommunication.IsTowerAvailable(CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA);
            HasTowerB = await _inMotionCommunication.IsTowerAvailable(CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB);
            HasKfFunctionBoard = await _inMotionCommunication.HasKfFunctionBoardAsync(CancellationTokenSource.Token);
            HasPxFunctionBoard = await _inMotionCommunication.HasPxFunctionBoardAsync(CancellationTokenSource.Token);
            HasRack = await _inMotionCommunication.IsRackDriveAvailable(CancellationTokenSource.Token);
            _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // If the core is not connected, activation fails with ConnectionRequiredException
            // before any instrument call.
            if(_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();
            // Unlike in Proceed and OnCancelAsync, a reset failure here is not caught, so it fails
            // activation.
            await ResetMechanicsAsync();
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Runs one test. It first resets the item to N/A so an earlier Pass or Fail does not
        /// linger, then sets the running state. The parameters pair the checklist identifier, the
        /// error-list label, the instrument method and the state to use on failure.
        /// </summary>
        private async Task DoTestAsync(AutoMechanicsTestState state, string test, string errorText,InMotionMethods method, AutoMechanicsTestState errorState)
        {
            DeleteResult(test);
            ActAutoMechanicsTestState = state;
            var result = new InMotionError();

            // For every test except the rack test, a rack that is present blocks the run when
            // there is no KF or PX function board, and the operator is asked to remove it. If the
            // rack-type query throws, the item is marked Fail and the state moves to the test's
            // failed state with the exception message shown.
            if (method != InMotionMethods.RunRackTest)
            {
                try
                {
                    var rack = (EModernTimes_RackType) await ExecuteMethod(InMotionMethods.GetRackType);
                    if (rack != EModernTimes_RackType.eModernTimes_RackType_None && !HasKfFunctionBoard && !HasPxFunctionBoard)
                    {
                        ActAutoMechanicsTestState = AutoMechanicsTestState.RemoveRackState;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    DeviceMessage = ex.Message;
                    SetResult(ExecutorResult.Failed, test);
                    ActAutoMechanicsTestState = errorState;
                    return;
                }
            }

            // Each method returns its own result type; the cast picks the matching type and keeps
            // only its error part. An exception from this call is not caught here and reaches the
            // caller with the running state still set.
            switch (method)
            {
                case InMotionMethods.RunArmTestA:
                case InMotionMethods.RunArmTestB:
                {
                    result = ((InMotionArmResults) await ExecuteMethod(method)).error;
                    break;
                }
                case InMotionMethods.RunTowerTestA:
                case InMotionMethods.RunTowerTestB:
                {
                    result = ((InMotionTowerResults) await ExecuteMethod(method)).error;
                    break;
                }
                case InMotionMethods.RunRackTest:
                {
                    result = ((InMotionRackDriveResults) await ExecuteMethod(method)).error;
                    break;
                }
            }

            AddToErrorList(errorText, result);

            // Example: errorCode 0 ticks Pass and returns to ReadyState. errorCode 7 ticks Fail,
            // puts errorMessage and errorDetail, joined by a space, into DeviceMessage, and
            // switches to the failure state, e.g. TowerATestFailedState.
            SetResult((result.errorCode == 0) ? ExecutorResult.Passed : ExecutorResult.Failed,test);

            if (result.errorCode == 0)
                ActAutoMechanicsTestState = AutoMechanicsTestState.ReadyState;
            else
            {
                DeviceMessage = result.errorMessage + " " + result.errorDetail;
                ActAutoMechanicsTestState = errorState;
            }
        }

        /// <summary>
        /// Each AutoOp method fixes the identifier that matches its OnReset item, the label for the
        /// error list, the instrument method and the failure state.
        /// </summary>
        public async Task AutoOpTowerAAsync()
        {
            await DoTestAsync(AutoMechanicsTestState.TowerATestRunningState, "TowerATest", InMotionText.TowerATest, InMotionMethods.RunTowerTestA, AutoMechanicsTestState.TowerATestFailedState);
        }

        public async Task AutoOpTowerBAsync()
        {
            await DoTestAsync(AutoMechanicsTestState.TowerBTestRunningState, "TowerBTest", InMotionText.TowerBTest, InMotionMethods.RunTowerTestB, AutoMechanicsTestState.TowerBTestFailedState);
        
        }

        public async Task AutoOpArmAAsync()
        {
            await DoTestAsync(AutoMechanicsTestState.ArmATestRunningState, "ArmATest", InMotionText.ArmATest, InMotionMethods.RunArmTestA, AutoMechanicsTestState.ArmATestFailedState);
        }

        public async Task AutoOpArmBAsync()
        {
            await DoTestAsync(AutoMechanicsTestState.ArmBTestRunningState, "ArmBTest", InMotionText.ArmBTest, InMotionMethods.RunArmTestB, AutoMechanicsTestState.ArmBTestFailedState);
        }

        public async Task AutoOpRackAsync()
        {
            await DoTestAsync(AutoMechanicsTestState.RackTestRunningState, "RackTest", InMotionText.RackTest, InMotionMethods.RunRackTest, AutoMechanicsTestState.RackTestFailedState);
        }



        /// <summary>
        /// After a failed call the state goes back to ready and the exception is passed on to the
        /// caller: activation fails, while cancel and finish go on.
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
            try
            {
                // Set first so IsGridVisibleConverter collapses the grid while the reset runs.
                ActAutoMechanicsTestState = AutoMechanicsTestState.ResetMechanicsState;

                var testName = InMotionText.ResetMechanics;
                var result = (InMotionError)await ExecuteMethod(InMotionMethods.ResetMechanics);
                // A nonzero reset code is logged under the reset label, but the state still
                // returns to ReadyState and no checklist item changes.
                AddToErrorList(testName, result);

                ActAutoMechanicsTestState = AutoMechanicsTestState.ReadyState;
            }
            catch (Exception)
            {
                ActAutoMechanicsTestState = AutoMechanicsTestState.ReadyState;
                throw;
            }

        }


        /// <summary>
        /// Each call builds a new InMotionCommunication over the shared core and runs a
        /// SynchronousExecutor on the thread pool, using the activity's CancellationTokenSource.
        /// The result comes back as object; callers cast it to the type the method returns.
        /// </summary>
        private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
        {
            return await Task.Run(async () => await new SynchronousExecutor( new InMotionCommunication(_core),
                inMotionMethod,CancellationTokenSource).Execute(0), CancellationTokenSource.Token);
        }

        /// <summary>
        /// Checks the option whose RelatedResult matches, in the item with this identifier. An
        /// identifier with no item, such as one for a unit that is not present, changes nothing.
        /// </summary>
        private void SetResult(ExecutorResult result, string testIdentifier)
        {
            foreach (var act in Checklist)
            {
                if (act.Identifier == testIdentifier)
                {
                    foreach (var item in act.Options)
                    {
                        if (item.RelatedResult == result)
                            item.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Selects the N/A option by its display name rather than by RelatedResult.
        /// </summary>
        private void DeleteResult(string testIdentifier)
        {
            foreach (var act in Checklist)
            {
                if (act.Identifier == testIdentifier)
                {
                    foreach (var item in act.Options)
                    {
                        if (item.Name == Text.NA)
                            item.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Code 0 adds nothing. Empty message, source or detail strings are stored as "-", so code
        /// 42 with an empty source gives a row whose source is "-".
        /// </summary>
        private void AddToErrorList(string test, InMotionError error)
        {
            if(error.errorCode == 0)
                return ;
            ErrorData = new InMotionTestError();
            ErrorData.ItemText1 = test;
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText3 = error.errorMessage.Length > 0 ?
                error.errorMessage : "-";
            ErrorData.ItemText4 = error.errorSource.Length > 0 ?
                error.errorSource : "-";
            ErrorData.ItemText5 = error.errorDetail.Length > 0 ?
                error.errorDetail : "-";

            ErrorList.Add(ErrorData);
        }

        
        /// <summary>
        /// Writes the record in a fixed order: start, software version row, results title,
        /// checklist table, remarks, then the error rows. The part is then appended and the record
        /// finished before the customer report entry is created.
        /// </summary>
        protected override void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);

            FormattedResult record = new FormattedResult();

            record.AppendTableRow(new TableRow()
            {
                Values = new[]
                {
                    InMotionText.SwVersion,
                    _instrumentInfo.softwareVersion,
                }
            });

            record.AppendTitle(new Title() {Key = "Base:Results"});

            this.AppendChecklistTable(record);

            AppendRemarks(record);

            // The device error section appears only when ErrorList has entries; each entry becomes
            // one row of labelled code, message, source and detail.
            if (ErrorList.Count > 0)
            {
                // Print error response.
                record.AppendTitle(new Title() { Key = "InMotion:DeviceErrorStatus" });

                // Any exception while adding rows is swallowed, so the record is still appended
                // and finished.
                try
                {
                    foreach (IInMotionTestError errorItem in ErrorList)
                    {
                        record.AppendTableRow(new TableRow()
                        {
                            Values = new[]
                            {
                                errorItem.ItemText1,
                                InMotionText.Code + ": " + errorItem.ItemText2,
                                InMotionText.Message + ": " + errorItem.ItemText3,
                                InMotionText.Source + ": " + errorItem.ItemText4,
                                InMotionText.Detail + ": " + errorItem.ItemText5
                            }
                        });
                    }
                }
                catch (Exception)
                {
                }
            }



            _recordService.AppendPart(record);
            _recordService.FinishRecord();

            CreateCustomerReportEntry();
        }
    }
}
