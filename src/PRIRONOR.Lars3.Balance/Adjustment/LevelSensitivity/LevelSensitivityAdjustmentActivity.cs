/*
 * Guides an operator through placing a reference weight at the centre and four corner positions of
 * a balance pan, then through screw-turn steps, and judges from the five stable readings whether
 * the balance is level. Initialization reads the target weight, the display unit and the balance
 * and adjustment status at start. RunAsync then polls RunStateMachine every 200 ms until State
 * reaches Finished or a Reset request is seen. Proceed, Finish and Reset are called from outside
 * the loop and change State or _asyncRequest, which the loop reads. When the run ends in Finished,
 * a record is written with start and end status and the five readings laid out by pan position.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity
{
    public class LevelSensitivityAdjustmentActivity : StartableActivity
    {
        /// <summary>
        /// Volatile so that the polling loop in RunAsync sees values written by Proceed and Reset
        /// when they are called from another thread.
        /// </summary>
        private volatile AsyncRequest _asyncRequest;
        private readonly IBalance _balance;
        protected readonly ICore _core;
        protected readonly ITestSpecificationProvider _testSpecificationProvider;
        protected readonly IWeightProvider WeightProvider;
        /// <summary>
        /// Status snapshots taken during initialization and appended to the record only at the end,
        /// so the record shows conditions from before the test.
        /// </summary>
        private NamedRecordPart _startCondition;
        private NamedRecordPart _startAdjustmentCondition;
        private SemaphoreSlim _semaphore;
        private readonly IRecordService _recordService;
        private LevelSensitivityAdjustmentState _state;
        private ErrorState _errorState;
        /// <summary>
        /// Target load for every Load and LoadRead check, and also the base of the 10% tolerance
        /// used for both load and unload checks.
        /// </summary>
        private Weight referenceWeight;
        private Unit displayUnit;
        private Weight weightLeftRear;
        private Weight weightLeftFront;
        private Weight weightCenter;
        private Weight weightRightRear;
        private Weight weightRightFront;
        
        public override string Name => Properties.Text.LevelSensitivity;

        public LevelSensitivityAdjustmentState State
        {
            get => _state;
            protected set
            {
                if (value == _state)
                    return;

                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public ErrorState ErrorState
        {
            get => _errorState;
            set
            {
                if (value != _errorState)
                {
                    _errorState = value;
                    RaisePropertyChanged(nameof(ErrorState));
                }
            }
        }

        protected IBalance Balance => _balance;

        /// <summary>
        /// Only Finished and IdentifiedWeights count as having nothing left to save; every other
        /// state, including AwaitingStart, reports unsaved data.
        /// </summary>
        public override bool HasUnsavedData => State != LevelSensitivityAdjustmentState.Finished && State != LevelSensitivityAdjustmentState.IdentifiedWeights;

        public Weight ReferenceWeight
        {
            get => referenceWeight;
            protected set => referenceWeight=value;
        }

        public Unit DisplayUnit
        {
            get => displayUnit;
            protected set => displayUnit =value;
        }

        public Weight WeightLeftRear
        {
            get => weightLeftRear;
            set
            {
                weightLeftRear = value;
                RaisePropertyChanged(nameof(WeightLeftRear));
            }
        }

        public Weight WeightLeftFront
        {
            get => weightLeftFront;
            set
            {
                weightLeftFront = value;
                RaisePropertyChanged(nameof(WeightLeftFront));
            }
        }

        public Weight WeightCenter
        {
            get => weightCenter;
            set
            {
                weightCenter = value;
                RaisePropertyChanged(nameof(WeightCenter));
            }
        }

        public Weight WeightRightRear
        {
            get => weightRightRear;
            set
            {
                weightRightRear = value;
                RaisePropertyChanged(nameof(WeightRightRear));
            }
        }

        public Weight WeightRightFront
        {
            get => weightRightFront;
            set
            {
                weightRightFront = value;
                RaisePropertyChanged(nameof(WeightRightFront));
            }
        }

        /// <summary>
        /// Each of these strings is null while its reading is unset, and is formatted in the
        /// balance's display unit.
        /// </summary>
        public string WeightLeftRearStr => WeightLeftRear?.ToString(DisplayUnit, true, true);
        public string WeightLeftFrontStr => WeightLeftFront?.ToString(DisplayUnit, true, true);
        public string WeightCenterStr => WeightCenter?.ToString(DisplayUnit, true, true);
        public string WeightRightRearStr => WeightRightRear?.ToString(DisplayUnit, true, true);
        public string WeightRightFrontStr => WeightRightFront?.ToString(DisplayUnit, true, true);

        public string ResultString { get; protected set; } = string.Empty;

        public LevelSensitivityAdjustmentActivity(IBalance balance, ITestSpecificationProvider testSpecificationProvider, ICore core,
            IRecordService recordService, IWeightProvider weightProvider)
        {
            _balance = balance;
            _core = core ?? throw new ArgumentNullException(nameof(core));
            _recordService = recordService ?? throw new ArgumentNullException(nameof(recordService));
            _testSpecificationProvider = testSpecificationProvider ?? throw new ArgumentNullException(nameof(testSpecificationProvider));
            WeightProvider = weightProvider ?? throw new ArgumentNullException(nameof(weightProvider));
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Throws ConnectionRequiredException before any balance call is made, so the activity
            // never reaches AwaitingStart while disconnected.
            if (_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();
            // The target is half of the specified sensitivity reference weight; for example, a 200
            // g specification gives a 100 g target.
            referenceWeight = (await _testSpecificationProvider.GetSensitivitySpecification(cancellationToken)).ReferenceWeight/2;
            
            displayUnit = await Balance.GetDisplayUnitAsync(cancellationToken);
            // An unsupported unit only sets ErrorState and does not stop initialization.
            if (!displayUnit.IsSupported())
                ErrorState = ErrorState.WrongBalanceUnit;

            // Must run before any run starts, because CreateRecord appends the parts captured
            // here.
            await StatusStartRecord(cancellationToken);

            State = LevelSensitivityAdjustmentState.AwaitingStart;

            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            // Each run starts from EmptyThePan with the request, result, result text and error
            // state cleared, so a restart after Reset begins clean.
            State = LevelSensitivityAdjustmentState.EmptyThePan;
            _asyncRequest = AsyncRequest.None;
            Result = ExecutorResult.NotAvailable;
            ResultString = String.Empty;
            ErrorState = ErrorState.NoError;
            
            // Starts with a count of zero; Finish releases it, and the finally block disposes it
            // and sets it to null when the run ends.
            _semaphore = new SemaphoreSlim(0);
            try
            {
                _asyncRequest = AsyncRequest.None;
                // The loop condition is the only place that checks for Finished or Reset, so
                // either takes effect only after the current pass and its delay have completed.
                while (State != LevelSensitivityAdjustmentState.Finished && _asyncRequest != AsyncRequest.Reset)
                {
                    await RunStateMachine(cancellationToken);
                    // Cancellation during this delay throws OperationCanceledException and is
                    // handled by the first catch block.
                    await Task.Delay(200, cancellationToken);
                }

                // A reset run writes no record; it returns to AwaitingStart and clears all five
                // readings so that the next run measures them again.
                if (_asyncRequest == AsyncRequest.Reset)
                {
                    State = LevelSensitivityAdjustmentState.AwaitingStart;
                    InitializeWeightValues();
                }
                else
                {
                    if (State == LevelSensitivityAdjustmentState.Finished)
                        await CreateRecord(cancellationToken);
                    else
                        State = LevelSensitivityAdjustmentState.AwaitingStart;
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation that did not come from this token leaves State unchanged, sets
                // Failed, and is not rethrown.
                if (cancellationToken.IsCancellationRequested)
                {
                    Result = ExecutorResult.Canceled;
                    State = LevelSensitivityAdjustmentState.Finished;
                }
                else
                {
                    Result = ExecutorResult.Failed;
                }
            }
            catch (Exception)
            {
                // Any other exception is rethrown after Result is set, so the code after the try
                // block, including RaiseCompleted, does not run.
                if (cancellationToken.IsCancellationRequested)
                {
                    Result = ExecutorResult.Canceled;
                    State = LevelSensitivityAdjustmentState.Finished;
                }
                else
                {
                    Result = ExecutorResult.NotAvailable;
                    State = LevelSensitivityAdjustmentState.AwaitingStart;
                    ErrorState = ErrorState.InstrumentBusy;
                }
                throw;
            }
            finally
            {
                _semaphore?.Dispose();
                _semaphore = null;
            }

            // Reached for a normal finish and for a cancellation by this token, because the cancel
            // path also sets State to Finished.
            if (State == LevelSensitivityAdjustmentState.Finished)
                base.RaiseCompleted();
        }

        /// <summary>
        /// Derived classes can override this to replace the zeroing call used by RunStateMachine.
        /// </summary>
        protected virtual async Task SetBalanceToZeroAsync(CancellationToken cancellationToken)
        {
            await _balance.SetBalanceToZeroAsync(cancellationToken);
        }

        /// <summary>
        /// Performs one polling pass; each case group serves all five positions because they share
        /// behaviour, and a step is advanced or reversed by moving one enum value.
        /// </summary>
        protected async Task RunStateMachine(CancellationToken cancellationToken)
        {
            _asyncRequest = AsyncRequest.None;
            IWeightSample weightSample;
            // Captured on entry so that the Load and Unload branches advance from the state this
            // pass began with.
            var startState = State;
            switch (State)
            {
                // Zeroing never waits for input: the balance is tared and the next step follows in
                // the same pass.
                case LevelSensitivityAdjustmentState.Awaiting_WeightCenter_Zeroing:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftRear_Zeroing:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftFront_Zeroing:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightRear_Zeroing:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightFront_Zeroing:
                    await SetBalanceToZeroAsync(cancellationToken);
                    State = GetNextStep(State);
                    break;
                
                // Advances only when the reading is within the tolerance of the target; otherwise
                // State stays the same and the next pass samples again. With a 100 g target, the
                // tolerance argument is 10 g.
                case LevelSensitivityAdjustmentState.Awaiting_WeightCenter_Load:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftRear_Load:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftFront_Load:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightRear_Load:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightFront_Load:
                    weightSample = await GetCurrentWeight(cancellationToken);
                    if (weightSample?.Reading != null && weightSample.Reading.IsInRange(referenceWeight, new Weight(referenceWeight.Gram * .1m)))
                    {
                        State = GetNextStep(startState);
                    }
                    break;

                // LoadRead has three outcomes: in range and stable stores the reading and
                // advances; in range but unstable stays and retries; out of range drops back to
                // the Load step.
                case LevelSensitivityAdjustmentState.Awaiting_WeightCenter_LoadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftRear_LoadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftFront_LoadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightRear_LoadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightFront_LoadRead:
                    weightSample = await GetCurrentWeight(cancellationToken);
                    if (weightSample?.Reading != null && weightSample.Reading.IsInRange(referenceWeight, new Weight(referenceWeight.Gram * .1m)))
                    {
                        // A second sample is taken so that stability is judged on a fresh reading.
                        // That sample's reading is not range-checked again, but it must be present
                        // before IsStable is used.
                        weightSample = await GetCurrentWeight(cancellationToken);
                        if (weightSample?.Reading != null && weightSample.IsStable)
                        {
                            // The reading is stored under the state it was read in, before State
                            // changes, because SetWeightValue selects the position from that
                            // state.
                            SetWeightValue(State, weightSample.Reading);
                            // The tone plays on Windows only.
                            if (OperatingSystem.IsWindows())
                            {
                                Console.Beep(1000, 500);
                            }
                            State = GetNextStep(State);
                        }
                        else
                        {
                            // State does not change, so the next pass samples again; the next call
                            // to RunStateMachine sets the request back to None.
                            _asyncRequest = AsyncRequest.TakeWeight;
                        }
                    }
                    else
                    {
                        // A weight that has left the range, for example because it was lifted off,
                        // returns to the matching Load step to wait for it again.
                        State = GetPreviousStep(State);
                    }
                    break;

                case LevelSensitivityAdjustmentState.Awaiting_WeightCenter_Unload:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftRear_Unload:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftFront_Unload:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightRear_Unload:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightFront_Unload:
                    weightSample = await GetCurrentWeight(cancellationToken);
                    // Unloading is accepted once the reading is within 10% of the target around
                    // zero; for a 100 g target, the tolerance argument is 10 g around Weight.Zero.
                    if (weightSample?.Reading != null && weightSample.Reading.IsInRange(Weight.Zero, new Weight(referenceWeight.Gram * .1m)))
                    {
                        State = GetNextStep(startState);
                    }
                    break;

                case LevelSensitivityAdjustmentState.Awaiting_WeightCenter_UnloadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftRear_UnloadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftFront_UnloadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightRear_UnloadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightFront_UnloadRead:
                    // Same flow as LoadRead, except that no reading is stored: this step only
                    // confirms that the pan is empty and steady before the next position.
                    weightSample = await GetCurrentWeight(cancellationToken);
                    if (weightSample?.Reading != null && weightSample.Reading.IsInRange(Weight.Zero, new Weight(referenceWeight.Gram * .1m)))
                    {
                        weightSample = await GetCurrentWeight(cancellationToken);
                        if (weightSample.IsStable)
                        {
                            // The tone plays on Windows only.
                            if (OperatingSystem.IsWindows())
                            {
                                Console.Beep(1000, 500);
                            }
                            State = GetNextStep(State);
                        }
                        else
                        {
                            _asyncRequest = AsyncRequest.TakeWeight;
                        }
                    }
                    else
                    {
                        State = GetPreviousStep(State);
                    }
                    break;
            }
        }

        /// <summary>
        /// Each setter raises its own change notification, so bound displays clear too.
        /// </summary>
        private void InitializeWeightValues()
        {
            WeightCenter = null;
            WeightLeftRear = null;
            WeightLeftFront = null;
            WeightRightRear = null;
            WeightRightFront = null;
        }

        protected virtual async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
        {
            return await WeightProvider.GetCurrentWeight(cancellationToken);
        }

        /// <summary>
        /// Only the five LoadRead states store a value; any other state is ignored.
        /// </summary>
        private void SetWeightValue(LevelSensitivityAdjustmentState state, Weight weight)
        {
            switch (state)
            {
                case LevelSensitivityAdjustmentState.Awaiting_WeightCenter_LoadRead:
                    WeightCenter = weight;
                    break;
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftRear_LoadRead:
                    WeightLeftRear = weight;
                    break;
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftFront_LoadRead:
                    WeightLeftFront = weight;
                    break;
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightRear_LoadRead:
                    WeightRightRear = weight;
                    break;
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightFront_LoadRead:
                    WeightRightFront = weight;
                    break;
            }
        }

        /// <summary>
        /// Step order is the enum declaration order, so each position's Zeroing, Load, LoadRead,
        /// Unload and UnloadRead values must stay declared in sequence; Finished is returned
        /// unchanged.
        /// </summary>
        private LevelSensitivityAdjustmentState GetNextStep(LevelSensitivityAdjustmentState state)
        {
            if (state == LevelSensitivityAdjustmentState.Finished)
                return state;
            return state+1;
        }

        /// <summary>
        /// Awaiting_WeightCenter_Zeroing is the lower bound; going back from it returns the same
        /// state.
        /// </summary>
        private LevelSensitivityAdjustmentState GetPreviousStep(LevelSensitivityAdjustmentState state)
        {
            if (state == LevelSensitivityAdjustmentState.Awaiting_WeightCenter_Zeroing)
                return state;
            return state-1;
        }

        /// <summary>
        /// Operator confirmation. In Load and Unload states it skips ahead to the read step without
        /// waiting for the polling range check. In read states it only requests a reading. The
        /// screw steps advance one at a time.
        /// </summary>
        public virtual void Proceed()
        {
            switch (State)
            {
                case LevelSensitivityAdjustmentState.EmptyThePan:
                    State = GetNextStep(State);
                    break;
                
                case LevelSensitivityAdjustmentState.Awaiting_WeightCenter_Load:
                case LevelSensitivityAdjustmentState.Awaiting_WeightCenter_Unload:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftRear_Load:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftRear_Unload:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftFront_Load:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftFront_Unload:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightRear_Load:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightRear_Unload:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightFront_Load:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightFront_Unload:
                    State = GetNextStep(State);
                    _asyncRequest = AsyncRequest.TakeWeight;
                    break;

                case LevelSensitivityAdjustmentState.Awaiting_WeightCenter_LoadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightCenter_UnloadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftRear_LoadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftRear_UnloadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftFront_LoadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightLeftFront_UnloadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightRear_LoadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightRear_UnloadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightFront_LoadRead:
                case LevelSensitivityAdjustmentState.Awaiting_WeightRightFront_UnloadRead:
                    _asyncRequest = AsyncRequest.TakeWeight;
                    break;
                
                case LevelSensitivityAdjustmentState.TurnLeftScrewOneHalfClockwise:
                case LevelSensitivityAdjustmentState.TurnLeftScrewFullCounterClockwise:
                case LevelSensitivityAdjustmentState.TurnLeftScrewOneHalfClockwiseOrigPos:
                case LevelSensitivityAdjustmentState.TurnRightScrewFullClockwise:
                    State = GetNextStep(State);
                    break;
                
                case LevelSensitivityAdjustmentState.TurnRightScrewOneHalfCounterClockwiseOrigPos:
                    // The last screw step branches: a level result goes to BalanceLeveled, which
                    // the next Proceed turns into Finished; otherwise it goes to
                    // TurnIdentifiedScrews.
                    State = IsBalanceLeveled() ? LevelSensitivityAdjustmentState.BalanceLeveled : LevelSensitivityAdjustmentState.TurnIdentifiedScrews;
                    break;
                
                case LevelSensitivityAdjustmentState.BalanceLeveled:
                    State = LevelSensitivityAdjustmentState.Finished;
                    break;
                
                // Clears all readings and restarts at EmptyThePan, so after the screws are turned
                // a full new measuring round is taken.
                case LevelSensitivityAdjustmentState.TurnIdentifiedScrews:
                    InitializeWeightValues();
                    State = LevelSensitivityAdjustmentState.EmptyThePan;
                    break;
            }
        }

        /// <summary>
        /// Level means that no corner reading is greater than the centre reading; equal values
        /// pass. For example, a centre reading of 100.002 g with a left-rear reading of 100.003 g
        /// is not level. All five readings must be set.
        /// </summary>
        private bool IsBalanceLeveled()
        {
            return !(WeightLeftRear.Gram > WeightCenter.Gram) &&

                   !(WeightLeftFront.Gram > WeightCenter.Gram) &&

                   !(WeightRightRear.Gram > WeightCenter.Gram) &&

                   !(WeightRightFront.Gram > WeightCenter.Gram);
        }

        /// <summary>
        /// The loop in RunAsync exits at its next check, and because State is Finished, the run
        /// writes the record and raises completion.
        /// </summary>
        public virtual void Finish()
        {
            State = LevelSensitivityAdjustmentState.Finished;
            _semaphore?.Release();
        }

        /// <summary>
        /// Only sets the request; RunAsync then returns to AwaitingStart and clears the readings
        /// after the current pass.
        /// </summary>
        public virtual void Reset()
        {
            _asyncRequest = AsyncRequest.Reset;
        }

        protected async Task StatusStartRecord(CancellationToken cancellationToken)
        {
            _startCondition = await RecordHelper.GetBalanceStatusAtStartAsync(_balance, cancellationToken);
            _startAdjustmentCondition = await RecordHelper.GetAdjustmentStatusAtStartAsync(_balance, cancellationToken);
        }

        /// <summary>
        /// Part order in the record is: start status, start adjustment status, end status, end
        /// adjustment status, then the reading layout. A failure while reading end status is
        /// written to the console and rethrown before FinishRecord is called.
        /// </summary>
        protected virtual async Task CreateRecord(CancellationToken cancellationToken)
        {
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(_startCondition);
            _recordService.AppendPart(_startAdjustmentCondition);

            try
            {
                _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(_balance, cancellationToken));
                
                _recordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(_balance, cancellationToken));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
            
            // The first parameter has an empty key and value and acts as a blank row above the
            // layout.
            var rec = new FormattedResult();
            rec.AppendParameter(new Parameter
            {
                Key = "", Value = ""
            });
            // A 20-space gap separates left from right and indents the centre row under the gap.
            string column = @"                    ";
            // Each reading is right-aligned to 15 characters; all five strings must be non-null,
            // so all five readings have to be set before a record is written.
            string weightCtr = WeightCenterStr.PadLeft(15);
            string weightLR = WeightLeftRearStr.PadLeft(15);
            string weightLF = WeightLeftFrontStr.PadLeft(15);
            string weightRR = WeightRightRearStr.PadLeft(15);
            string weightRF = WeightRightFrontStr.PadLeft(15);
            // The three rows draw the pan as seen from above: the rear corners on top, the centre
            // in the middle, and the front corners at the bottom, with left and right kept in
            // their columns.
            string keyFirstLine = weightLR + column + weightRR;
            string keyMiddleLine = column + weightCtr;
            string keyLastLine = weightLF + column + weightRF;
            rec.AppendParameter(new Parameter
            {
                Key = keyFirstLine, Value = ""
            });
            rec.AppendParameter(new Parameter
            {
                Key = keyMiddleLine, Value = ""
            });
            rec.AppendParameter(new Parameter
            {
                Key = keyLastLine, Value = ""
            });

            _recordService.AppendPart(rec);
            
            // Closes the record after every part has been appended; no argument is passed.
            _recordService.FinishRecord(null);
        }
    }
}
