/*
 * Runs a tower Z adjustment on an InMotion instrument as a checklist activity, moving through the
 * states held in ActTowerAdjustmentState. OnInitializeAsync reads the board type, the stored
 * beaker height and the instrument info. OnActivateAsync then requires a connected core and resets
 * the mechanics. Each Proceed call advances the flow: from ReadyState it checks the rack, starts
 * the adjustment with the beaker height, moves to beaker positions 0 to 3 and saves, while most
 * other states reset the mechanics and finish. Instrument steps go through DoFunctionAsync and
 * ExecuteMethod, which stop sending once the state is ReadyToFinishState, the state a cancel sets,
 * and non-zero error codes collect in ErrorList for the record written by CreateRecord.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using inMotionService;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.Tower
{
    public class TowerAdjustmentActivity : InMotionChecklistBaseActivity
    {
        private readonly ICore _core;

        private TowerAdjustmentState _actTowerAdjustmentState;

        /// <summary>
        /// Holds the most recently built error entry; AddToErrorList replaces it for each failing
        /// step and also adds that same object to ErrorList.
        /// </summary>
        private IInMotionTestError ErrorData;
        
        /// <summary>
        /// Built by OnReset from the arm flags, so the checklist has one rack item plus one item
        /// for each arm that is present.
        /// </summary>
        private ChecklistItem[] _items;

        /// <summary>
        /// Beaker index sent with each ZAdjustmentMoveToBeaker call; DoZAdjustmentStepsAsync sets
        /// it to 0, 1, 2 and 3 before the four moves, and ExecuteMethod copies it into the
        /// executor's UintValue.
        /// </summary>
        private uint _actBeakerPosition = 0;

        private readonly IInMotionCommunication _inMotionCommunication;

        private bool _hasArmA;
        private bool _hasArmB;
        private readonly IRecordService _recordService;
        private InMotionInstrumentInfo _instrumentInfo;

        private string _deviceMessage;


        /// <summary>
        /// Builds a fresh option set on each access, with N/A checked by default.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public override string Name => InMotionText.TowerAdjustmentTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Set from the instrument in OnInitializeAsync; together with IsPxDevice it selects the
        /// allowed beaker height range in the BeakerHeight setter.
        /// </summary>
        public bool IsKfDevice { get; private set; }
        public bool IsPxDevice { get; private set; }
        /// <summary>
        /// Each call builds new option objects, so every checklist item owns its own options and
        /// SetResult can check one item's options without touching another item's.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions() => new IChecklistItemOption[]
        {
            new ChecklistItemOption { Name = Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed },
            new ChecklistItemOption { Name = Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed },
            new ChecklistItemOption { Name = Text.NA, RelatedResult = ExecutorResult.NotAvailable, IsChecked = true }
        };

        public string DeviceMessage
        {
            get { return _deviceMessage; }
            set { _deviceMessage = value; RaisePropertyChanged(() => DeviceMessage); }
        }
        /// <summary>
        /// Read by OnReset when it builds the checklist; setting this flag does not rebuild the
        /// items by itself.
        /// </summary>
        public bool HasArmA
        {
            get { return _hasArmA; }
            set { _hasArmA = value; RaisePropertyChanged(() => HasArmA); }
        }

        public bool HasArmB
        {
            get { return _hasArmB; }
            set { _hasArmB = value; RaisePropertyChanged(() => HasArmB); }
        }

        private uint? beakerHeight;
        /// <summary>
        /// Beaker height sent with StartZAdjustment. The setter rejects null and checks the range
        /// by board: 34 to 60 for a Kf board, 55 to 103 for a Px board, 65 to 210 with neither. If
        /// both flags were true, both checks would apply and only 55 to 60 would pass. Example: on
        /// a Px device, 50 fails the Px check and throws with the message formatted for 55 and 103,
        /// and the old value stays. Unlike the other properties, it raises no change notification.
        /// </summary>
        public uint? BeakerHeight 
        {
            get => this.beakerHeight;

            set { if (!value.HasValue)
                    throw new ArgumentException(InMotionText.CannotBeEmptyOrHaveADecimalPlace);

                if (IsKfDevice && (value < 34 || value > 60))
                    throw new ArgumentException(string.Format(InMotionText.BeakerHeightMustBeBetween, 34, 60));

                if (IsPxDevice && (value < 55 || value > 103))
                    throw new ArgumentException(string.Format(InMotionText.BeakerHeightMustBeBetween, 55, 103));

                if (!IsPxDevice && !IsKfDevice && (value < 65 || value > 210))
                    throw new ArgumentException(string.Format(InMotionText.BeakerHeightMustBeBetween, 65, 210));

                this.beakerHeight = value;
            }
        }

        public TowerAdjustmentState ActTowerAdjustmentState
        {
            get { return _actTowerAdjustmentState; }
            set { _actTowerAdjustmentState = value; RaisePropertyChanged(() => ActTowerAdjustmentState); }
        }

        public ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();

        /// <summary>
        /// Gets one entry per instrument step that returned a non-zero error code, in the order the
        /// steps ran; CreateRecord turns these into the report's error table.
        /// </summary>
        public ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();

    

        /// <summary>
        /// The activity starts in ChecklistActivityState.Started; the core's connection is checked
        /// later in OnActivateAsync, and the communication object serves every instrument call.
        /// </summary>
        public TowerAdjustmentActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
        }

        /// <summary>
        /// Set the state of the process when user click Cancel Button
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            // Setting ReadyToFinishState before the base cancel makes DoFunctionAsync and
            // ExecuteMethod skip further instrument calls, and the catch and success branches in
            // DoFunctionAsync keep this state instead of overwriting it.
            ActTowerAdjustmentState = TowerAdjustmentState.ReadyToFinishState;

            await base.OnCancelAsync();
        }
        /// <summary>
        /// Intern Activate the Activity
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
        }
        /// <summary>
        /// Extern Activate the Activity
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            //find the board
            IsKfDevice = await _inMotionCommunication.HasKfFunctionBoardAsync(cancellationToken);
            IsPxDevice = await _inMotionCommunication.HasPxFunctionBoardAsync(cancellationToken);
            uint result = await _inMotionCommunication.GetBeakerHeightInMMAsync(CancellationTokenSource.Token);
            // Writing the field directly stores the instrument's value without the setter's range
            // checks, so the value shown is the one read from the instrument until the user edits
            // it.
            beakerHeight = result;
            // Kept for CreateRecord, which reads its software version, so the record depends on
            // initialization having run.
            _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Every later step talks to the instrument, so activation fails with
            // ConnectionRequiredException when the core is not connected.
            if (_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();

            await ResetMechanicsAsync();

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Advances the flow one click at a time. From MountRackState it only returns to
        /// ReadyState, so the user can retry after mounting the rack. From ReadyState it runs
        /// start, the four moves and save, stopping after any step that leaves the rack,
        /// start-failure or fatal state; full success ends in ReadyToFinishState. Every other
        /// state, such as FatalZAdjustmentError, StartZAdjustmentDoneState or ReadyToFinishState,
        /// resets the mechanics and finishes the activity.
        /// </summary>
        public async Task Proceed()
        {
            if( ActTowerAdjustmentState == TowerAdjustmentState.MountRackState)
            {
                ActTowerAdjustmentState = TowerAdjustmentState.ReadyState;
                return;
            }
            if (ActTowerAdjustmentState == TowerAdjustmentState.ReadyState)
            {
                await StartZAdjustmentAsync();
                //mount the rack if missing
                if (ActTowerAdjustmentState == TowerAdjustmentState.MountRackState || ActTowerAdjustmentState == TowerAdjustmentState.FatalZAdjustmentError ||
                    ActTowerAdjustmentState == TowerAdjustmentState.StartZAdjustmentFailedState)
                    return;

                await DoZAdjustmentStepsAsync();

                if (ActTowerAdjustmentState == TowerAdjustmentState.FatalZAdjustmentError)
                    return;

                await SaveZAdjustmentAsync();
            }
            else
            {
                await ResetMechanicsAsync();
                State = ChecklistActivityState.Finished;
                await Finish();
            }
        }

        /// <summary>
        /// Build the checklist items depending on the available arms
        /// </summary>
        protected override void OnReset()
        {
            // The rack item is always added; the arm items depend on HasArmA and HasArmB at the
            // time of the reset.
            var items = new List<ChecklistItem>();
            items.Add(new ChecklistItem("", "RackTest", "InMotion:RackTestResultReturnedFromInstrument", CreateOptions(), false, null));
            if (HasArmA)
                items.Add(new ChecklistItem("", "ArmATest", "InMotion:ArmATestResultReturnedFromInstrument", CreateOptions(), false, null));
            if (HasArmB)
                items.Add(new ChecklistItem("", "ArmBTest", "InMotion:ArmBTestResultReturnedFromInstrument", CreateOptions(), false, null));
            _items = items.ToArray();
            base.OnReset();
        }

        /// <summary>
        /// Execute the Function in the Instrument background
        /// If returned message from instrument ok, it will save the result into Error list
        /// it the returned message from instrument not ok, it will save the result into Error list and set the Device message 
        /// </summary>
        private async Task DoFunctionAsync(TowerAdjustmentState state, string errorText, InMotionMethods method, TowerAdjustmentState errorState, TowerAdjustmentState endState)
        {
            // A cancelled or finishing activity sends nothing further and keeps its state.
            if(ActTowerAdjustmentState == TowerAdjustmentState.ReadyToFinishState)
            {
                return;
            }

            // Setting the step state before the call switches the view to its waiting instruction
            // and disables the ReadyState-only commands while the instrument works.
            ActTowerAdjustmentState = state;

            if (method == InMotionMethods.StartZAdjustment)
            {
                object result;
                try
                {
                    // The rack type is read first so that an unknown rack sends the user to mount
                    // it instead of starting the adjustment. If the read fails, the method returns
                    // with the fatal state unless the activity is finishing.
                    result = await ExecuteMethod(InMotionMethods.GetRackType);                  

                    if ((EModernTimes_RackType)result == EModernTimes_RackType.eModernTimes_RackType_None)
                    {
                        ActTowerAdjustmentState = TowerAdjustmentState.MountRackState;
                        return;
                    }
                }
                catch (Exception)
                {
                    // A cancel during the rack read has set ReadyToFinishState, and that state is
                    // kept rather than being turned into a fatal error.
                    if (ActTowerAdjustmentState != TowerAdjustmentState.ReadyToFinishState)
                        ActTowerAdjustmentState = TowerAdjustmentState.FatalZAdjustmentError;
                    return;
                }
            }

            // Only these four adjustment methods are read back as an InMotionError; any other
            // method falls through to the fatal state at the end.
            if (method == InMotionMethods.ResetZAdjustment ||
                method == InMotionMethods.StartZAdjustment ||
                method == InMotionMethods.ZAdjustmentMoveToBeaker ||
                method == InMotionMethods.SaveZAdjustment)
            {
                InMotionError error;
                try
                {
                    // Any exception from the executor, from task cancellation or from the cast is
                    // caught below and marks the adjustment fatal.
                    error = (InMotionError)await ExecuteMethod(method);
                }
                catch (Exception)
                {
                    ActTowerAdjustmentState = TowerAdjustmentState.FatalZAdjustmentError;
                    return;
                }

                AddToErrorList(errorText, error);

                //Update the instrument result with the message result from Insrument background
                Result = error.errorCode == 0 ? ExecutorResult.Passed : ExecutorResult.Failed;

                //Update result manually in the popup because result ist not by all used states
                SetResult(Result, "RackTest");

                // On success, a cancel that arrived during the call keeps ReadyToFinishState;
                // otherwise the state moves to endState, for example ReadyState after each beaker
                // move or ReadyToFinishState after save.
                if (error.errorCode == 0)
                {
                    if (ActTowerAdjustmentState != TowerAdjustmentState.ReadyToFinishState)
                    {
                        ActTowerAdjustmentState = endState;
                    }
                }
                else
                {
                    // The instrument's message and detail are joined with one space for the view,
                    // and the caller's errorState decides how the flow continues:
                    // StartZAdjustmentFailedState makes Proceed stop, while moves and save use
                    // FatalZAdjustmentError.
                    DeviceMessage = error.errorMessage + " " + error.errorDetail;
                    ActTowerAdjustmentState = errorState;
                }
                return;
            }

            // Reached for methods outside the list above, so calling DoFunctionAsync with
            // ResetMechanics, for example, ends in FatalZAdjustmentError unless the activity was
            // already finishing.
            ActTowerAdjustmentState = TowerAdjustmentState.FatalZAdjustmentError;
            return;
        }

        /// <summary>
        /// Also bound to a view command; run on its own, success leaves StartZAdjustmentDoneState,
        /// and the next Proceed treats that as a final state.
        /// </summary>
        public async Task StartZAdjustmentAsync()
        {
            await DoFunctionAsync(
                TowerAdjustmentState.StartZAdjustmentState,
                InMotionText.TowerATest,
                InMotionMethods.StartZAdjustment,
                TowerAdjustmentState.StartZAdjustmentFailedState,
                TowerAdjustmentState.StartZAdjustmentDoneState);
        }

        /// <summary>
        /// Sends four moves with beaker positions 0, 1, 2 and 3, and each move reaches ReadyState
        /// on success. The index is raised right after each move, so the next call carries the next
        /// position, and a fatal result stops the remaining moves.
        /// </summary>
        private async Task DoZAdjustmentStepsAsync()
        {
            _actBeakerPosition = 0;
            await DoFunctionAsync(
                TowerAdjustmentState.StartZAdjustmentState,
                InMotionText.TowerATest,
                InMotionMethods.ZAdjustmentMoveToBeaker,
                TowerAdjustmentState.FatalZAdjustmentError,
                TowerAdjustmentState.ReadyState);

            _actBeakerPosition = 1;
            // Only FatalZAdjustmentError is checked here; after a cancel the state is
            // ReadyToFinishState, and the next DoFunctionAsync call returns at once.
            if (ActTowerAdjustmentState == TowerAdjustmentState.FatalZAdjustmentError)
                return;

            await DoFunctionAsync(
                TowerAdjustmentState.StartZAdjustmentState,
                InMotionText.TowerATest,
                InMotionMethods.ZAdjustmentMoveToBeaker,
                TowerAdjustmentState.FatalZAdjustmentError,
                TowerAdjustmentState.ReadyState);

            _actBeakerPosition = 2;
            if (ActTowerAdjustmentState == TowerAdjustmentState.FatalZAdjustmentError)
                return;

            await DoFunctionAsync(
                TowerAdjustmentState.StartZAdjustmentState,
                InMotionText.TowerATest,
                InMotionMethods.ZAdjustmentMoveToBeaker,
                TowerAdjustmentState.FatalZAdjustmentError,
                TowerAdjustmentState.ReadyState);

            _actBeakerPosition = 3;           
            if (ActTowerAdjustmentState == TowerAdjustmentState.FatalZAdjustmentError)
                return;

            await DoFunctionAsync(
                TowerAdjustmentState.StartZAdjustmentState,
                InMotionText.TowerATest,
                InMotionMethods.ZAdjustmentMoveToBeaker,
                TowerAdjustmentState.FatalZAdjustmentError,
                TowerAdjustmentState.ReadyState);
        }

        /// <summary>
        /// Success ends in ReadyToFinishState, and any error code or exception in this step is
        /// fatal.
        /// </summary>
        public async Task SaveZAdjustmentAsync()
        {
            if (ActTowerAdjustmentState == TowerAdjustmentState.ReadyToFinishState)
                return;

            await DoFunctionAsync(
                TowerAdjustmentState.SaveZAdjustmentState,  
                InMotionText.TowerATest,
                InMotionMethods.SaveZAdjustment,
                TowerAdjustmentState.FatalZAdjustmentError,
                TowerAdjustmentState.ReadyToFinishState);
        }

        /// <summary>
        /// A failed reset leaves ResetZAdjustmentFailedState, so the next Proceed takes its final
        /// branch, resets the mechanics and finishes.
        /// </summary>
        public async Task ResetZAdjustmentAsync()
        {
            await DoFunctionAsync(
                TowerAdjustmentState.ResetZAdjustmentState,
                InMotionText.TowerATest,
                InMotionMethods.ResetZAdjustment,
                TowerAdjustmentState.ResetZAdjustmentFailedState,
                TowerAdjustmentState.ReadyState);
        }

        /// <summary>
        /// Execute the reset Mechanics in the Instrument background
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
            try
            {
                // Setting this state first also replaces ReadyToFinishState, so the guard in
                // ExecuteMethod lets the reset through when Proceed is finishing the activity.
                ActTowerAdjustmentState = TowerAdjustmentState.ResetMechanicsState;
                var testText = InMotionText.ResetMechanics;
                var error = (InMotionError)await ExecuteMethod(InMotionMethods.ResetMechanics);
                // The state moves to ReadyState whatever the error code; a non-zero code only adds
                // an ErrorList entry. If the call throws, the exception is swallowed and the state
                // stays ResetMechanicsState.
                AddToErrorList(testText, error);
                ActTowerAdjustmentState = TowerAdjustmentState.ReadyState;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Execute the method in the Instrument background
        /// </summary>
        private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
        {
            // A finishing activity gets null instead of an instrument call.
            if (ActTowerAdjustmentState == TowerAdjustmentState.ReadyToFinishState)
                return (null);

            // StartZAdjustment carries the beaker height and ZAdjustmentMoveToBeaker the current
            // beaker index through UintValue; every other method is sent without a value. Each
            // call runs on the thread pool with the activity's token, so a token cancelled before
            // the start makes the await throw.
            if (inMotionMethod == InMotionMethods.StartZAdjustment)
            {
                return await Task.Run(async () =>
                                                await new SynchronousExecutor(_inMotionCommunication, inMotionMethod, CancellationTokenSource)
                                                {
                                                    UintValue = BeakerHeight
                                                }
                                                .Execute(0), CancellationTokenSource.Token);
            }

            else if(inMotionMethod == InMotionMethods.ZAdjustmentMoveToBeaker)
            { 
                return await Task.Run(async () =>
                                                await new SynchronousExecutor(_inMotionCommunication, inMotionMethod, CancellationTokenSource)
                                                {
                                                    UintValue = _actBeakerPosition
                                                }
                                                .Execute(0), CancellationTokenSource.Token);
            }
            else
                return await Task.Run(async () =>
                                                await new SynchronousExecutor(_inMotionCommunication, inMotionMethod, CancellationTokenSource)
                                                .Execute(0), CancellationTokenSource.Token);
        }

        /// <summary>
        /// Set the selected result button from UI
        /// </summary>
        private void SetResult(ExecutorResult result, string testIdentifier)
        {
            // Each item with a matching identifier gets the option whose RelatedResult equals
            // result checked and all its other options unchecked; DoFunctionAsync always passes
            // "RackTest", so the arm items keep their own selection.
            foreach (var item in Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (var itemOption in item.Options)
                    {
                        itemOption.IsChecked = itemOption.RelatedResult == result;
                    }
                }
            }
        }

        /// <summary>
        ///  if errorCode is not 0 it will save the error result into Error list
        /// </summary>
        private void AddToErrorList(string test, InMotionError error)
        {
            // An error code of 0 means success and adds nothing.
            if (error.errorCode == 0)
                return;

            ErrorData = new InMotionTestError();
            ErrorData.ItemText1 = test;
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText2 = error.errorCode.ToString();
            // Empty instrument texts are stored as "-" so every report column has a value.
            ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
            ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
            ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";
            ErrorList.Add(ErrorData);
        }

        /// <summary>
        /// Create the test reporte
        /// </summary>
        protected override void CreateRecord()

        {
            // The record is started, given one part and finished in this order, and the customer
            // report entry is created afterwards.
            _recordService.StartRecord(GetType().FullName);
            var s = new FormattedResult();
            // The software version comes from OnInitializeAsync; the tower adjustment parameter is
            // reported as done whatever the step results were.
            s.AppendTableRow(new TableRow { Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion } });
            s.AppendTitle(new Title { Key = "InMotion:TowerAdjustmentTitle" });
            s.AppendParameter(new Parameter { Key = "InMotion:TowerAdjustmentTitle", Value = InMotionText.Done });
            // The device error section appears only when at least one step returned a non-zero
            // code. Each entry becomes one row of step text, code, message, source and detail, and
            // an exception while building the rows is ignored, so the record is still appended and
            // finished.
            if (ErrorList.Count > 0)
            {
                s.AppendTitle(new Title { Key = "InMotion:DeviceErrorStatus" });
                try
                {
                    foreach (var item in ErrorList)
                    {
                        s.AppendTableRow(new TableRow
                        {
                            Values = new[]
                            {
                            item.ItemText1,
                            InMotionText.Code + ": " + item.ItemText2, //errorCode
                            InMotionText.Message + ": " + item.ItemText3, //errorMessage
                            InMotionText.Source + ": " + item.ItemText4, //errorSource
                            InMotionText.Detail + ": " + item.ItemText5, //errorDetail
                            }
                        });
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            _recordService.AppendPart(s);
            _recordService.FinishRecord();
            CreateCustomerReportEntry();
        }

    }
}
