using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity
{
    /// <summary>
    /// Base of the eccentricity tests and adjustments: a polled state machine that RunAsync drives
    /// and that the user steers through requests (confirm, take weight, undo, finish, repeat,
    /// reset), each handled by the next pass of RunStateMachine.
    /// </summary>
    public abstract class EccentricityBaseActivity : StartableActivity
    {
        private EccentricityState _state;
        private ErrorState _errorState;
        private volatile AsyncRequest _asyncRequest;

        protected EccentricityBaseActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager,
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
        /// Backing store for the result a derived activity creates on first use.
        /// </summary>
        protected IEccentricityBaseResult BaseResult { get; set; }

        /// <summary>
        /// Backing store for the settings a derived activity creates on first use.
        /// </summary>
        protected IEccentricityBaseSettings BaseSettings { get; set; }

        public abstract IEccentricityBaseResult EccentricityResult { get; }

        public abstract IEccentricityBaseSettings Settings { get; }

        public EccentricityState State
        {
            get { return _state; }
            protected set
            {
                if (value != _state)
                {
                    _state = value;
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
        /// The last request of the user; RunStateMachine takes it and sets it back to None.
        /// </summary>
        public AsyncRequest AsyncRequest
        {
            get { return _asyncRequest; }
            protected set { _asyncRequest = value; }
        }

        /// <summary>
        /// One pass of the state machine: reads the balance, handles the pending request and moves
        /// to the next state.
        /// </summary>
        protected abstract Task RunStateMachine(CancellationToken cancellationToken);

        public abstract void ResetSettingsToDefault();

        /// <summary>
        /// Clears settings and results after a failed run.
        /// </summary>
        protected abstract void ResetInternal();

        public virtual void ConfirmSettings()
        {
            AsyncRequest = AsyncRequest.ConfirmSettings;
        }

        public virtual void ConfirmEmptyPan()
        {
            AsyncRequest = AsyncRequest.ConfirmEmptyPan;
        }

        public virtual void TakeWeight()
        {
            AsyncRequest = AsyncRequest.TakeWeight;
        }

        public virtual bool CanUndo()
        {
            return false;
        }

        public virtual void Undo()
        {
            if (CanUndo())
            {
                AsyncRequest = AsyncRequest.Undo;
            }
        }

        public virtual void Finish()
        {
            AsyncRequest = AsyncRequest.Finish;
        }

        public virtual void Repeat()
        {
            AsyncRequest = AsyncRequest.Repeat;
        }

        public virtual void Reset()
        {
            AsyncRequest = AsyncRequest.Reset;
        }

        /// <summary>
        /// The weight in the measurement unit of the settings, as the records show it; empty for
        /// no weight.
        /// </summary>
        protected string FormatWeight(Weight weight)
        {
            return weight == null ? string.Empty : RecordHelper.FormatWeight(weight, Settings.MeasurementUnit);
        }
    }
}
