using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability
{
    /// <summary>
    /// Base of the repeatability tests: a polled state machine that RunAsync drives (one pass per
    /// CycleTime) and that the user steers through requests (confirm, take weight, undo, finish,
    /// repeat, reset), each handled by the next pass of RunStateMachine. The derived test brings
    /// its settings and result types.
    /// </summary>
    public abstract class RepeatabilityBaseTestActivity : StartableActivity
    {
        /// <summary>
        /// The time between two passes of the state machine, in milliseconds.
        /// </summary>
        protected const int CycleTime = 200;

        private ErrorState _errorState = ErrorState.NoError;
        private volatile AsyncRequest _asyncRequest = AsyncRequest.None;

        protected RepeatabilityBaseTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager,
            IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
        {
            if (recordService == null)
            {
                throw new ArgumentNullException(nameof(recordService));
            }

            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            if (balanceModeManager == null)
            {
                throw new ArgumentNullException(nameof(balanceModeManager));
            }

            if (weightProvider == null)
            {
                throw new ArgumentNullException(nameof(weightProvider));
            }

            if (testSpecificationProvider == null)
            {
                throw new ArgumentNullException(nameof(testSpecificationProvider));
            }

            RecordService = recordService;
            Balance = balance;
            BalanceModeManager = balanceModeManager;
            WeightProvider = weightProvider;
            TestSpecificationProvider = testSpecificationProvider;
        }

        protected IRecordService RecordService { get; }

        protected IBalance Balance { get; }

        protected IBalanceModeManager BalanceModeManager { get; }

        protected IWeightProvider WeightProvider { get; }

        protected ITestSpecificationProvider TestSpecificationProvider { get; }

        /// <summary>
        /// The issues the test shows to the user.
        /// </summary>
        public PendingIssueProvider PendingIssueProvider { get; } = new PendingIssueProvider();

        /// <summary>
        /// Cancels a single step (e.g. zeroing) without ending the run.
        /// </summary>
        protected CancellationTokenSource SubTaskCancellationToken { get; set; }

        /// <summary>
        /// The balance status read when the run started, compared with the end status in the record.
        /// </summary>
        protected NamedRecordPart BalanceStartStatus { get; set; }

        protected NamedRecordPart AdjustmentStartStatus { get; set; }

        /// <summary>
        /// Backing store for the settings the derived test creates on first use.
        /// </summary>
        protected RepeatabilityBaseSettings ActivityTestSettings { get; set; }

        /// <summary>
        /// Backing store for the result the derived test creates on first use.
        /// </summary>
        protected RepeatabilityBaseTestResult ActivityTestResult { get; set; }

        public abstract RepeatabilityBaseSettings RepeatTestSettings { get; }

        public abstract RepeatabilityBaseTestResult RepeatTestResult { get; }

        /// <summary>
        /// Backing store of State.
        /// </summary>
        protected RepeatabilityState StateOfActivity { get; set; } = RepeatabilityState.Initialized;

        public virtual RepeatabilityState State
        {
            get { return StateOfActivity; }
            set
            {
                if (value != StateOfActivity)
                {
                    StateOfActivity = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        public ErrorState ErrorState
        {
            get { return _errorState; }
            set
            {
                if (value != _errorState)
                {
                    _errorState = value;
                    RaisePropertyChanged(nameof(ErrorState));
                }
            }
        }

        /// <summary>
        /// True while the settings cannot be run.
        /// </summary>
        public bool HasErrors => RepeatTestSettings.HasErrors;

        /// <summary>
        /// The last request of the user; RunStateMachine takes it and sets it back to None.
        /// </summary>
        protected AsyncRequest AsyncReq
        {
            get { return _asyncRequest; }
            set { _asyncRequest = value; }
        }

        /// <summary>
        /// Modified settings or a weighing taken count as unsaved.
        /// </summary>
        public override bool HasUnsavedData
        {
            get
            {
                if (State == RepeatabilityState.Finished)
                {
                    return false;
                }

                return RepeatTestSettings.HasModifications || RepeatTestResult.ReadOnlyTestMeasurements.Any(m => m.IsFinished);
            }
        }

        /// <summary>
        /// One pass of the state machine: reads the balance, handles the pending request and moves
        /// to the next state.
        /// </summary>
        protected abstract Task RunStateMachine(CancellationToken cancellationToken);

        /// <summary>
        /// Writes the record of the run.
        /// </summary>
        protected abstract Task CreateRecord(CancellationToken cancellationToken);

        /// <summary>
        /// Loads the repeatability specification of the balance into the settings.
        /// </summary>
        protected virtual async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
        {
            RepeatTestSettings.Specification = await TestSpecificationProvider.GetRepeatabilitySpecification(cancellationToken);
        }

        /// <summary>
        /// Clears the result for a new run with the current settings.
        /// </summary>
        protected virtual void OnInitializeReset()
        {
            RepeatTestResult.Reset(RepeatTestSettings.Tolerance, RepeatTestSettings.NumberOfTestsRequested);
        }

        /// <summary>
        /// Clears the issues, the result and the error of the last run.
        /// </summary>
        protected virtual void PreResetInternal()
        {
            PendingIssueProvider.ClearIssues();
            Result = ExecutorResult.NotAvailable;
            ErrorState = ErrorState.NoError;
        }

        /// <summary>
        /// Back to the defaults: settings and result are reset.
        /// </summary>
        protected virtual void ResetInternal()
        {
            PreResetInternal();
            RepeatTestSettings.ResetToDefaults();
            OnInitializeReset();
        }

        /// <summary>
        /// Reads the balance and adjustment status at the start of the run for the record.
        /// </summary>
        protected async Task StartStatusRecord(CancellationToken cancellationToken)
        {
            BalanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(Balance, cancellationToken);
            AdjustmentStartStatus = await RecordHelper.GetAdjustmentStatusAtStartAsync(Balance, cancellationToken);
        }

        public virtual void ConfirmPanEmpty()
        {
            AsyncReq = AsyncRequest.ConfirmPanEmpty;
        }

        public virtual void TakeWeight()
        {
            AsyncReq = AsyncRequest.TakeWeight;
        }

        public virtual void Finish()
        {
            AsyncReq = AsyncRequest.Finish;
        }

        public virtual void Repeat()
        {
            AsyncReq = AsyncRequest.Repeat;
        }

        public virtual void Reset()
        {
            try
            {
                SubTaskCancellationToken?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }

            AsyncReq = AsyncRequest.Reset;
        }

        /// <summary>
        /// The weight in the measurement unit of the settings, as the records show it; empty for
        /// no weight.
        /// </summary>
        protected string FormatWeight(Weight weight)
        {
            return weight == null ? string.Empty : RecordHelper.FormatWeight(weight, RepeatTestSettings.MeasurementUnit);
        }
    }
}
