namespace PRIRONOR.Lars3.Balance.BaseClasses.InternalWeightTest
{
    using Record;
    using PRIRONOR.Lars3.Record;
    using Activity.Checklist;
    using Adjustment;
    using Properties;
    using Tools;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Activity for executing an internal weight test
    /// </summary>
    public class InternalWeightBaseTestActivity : ChecklistActivity
    {
        /// <summary>
        /// The built-in weights used for controlling the weight
        /// </summary>
        private readonly IBuiltInWeights _builtInWeights;

        /// <summary>
        /// The record service used for creating 
        /// and writing results
        /// </summary>
        private readonly IRecordService _recordService;

        /// <summary>
        /// Checklist items of the test
        /// </summary>
        private ChecklistItem[] _items;

        /// <summary>
        /// Whether the balance display should 
        /// be closed upon exiting the activity
        /// </summary>
        private bool _closeToolOnExit;

        /// <summary>
        /// Balance to read settings from
        /// </summary>
        private readonly IBalance _balance;

        /// <summary>
        /// A reference to the running core
        /// </summary>
        private readonly ICore _core;

        /// <summary>
        /// The balance mode manger to use.
        /// </summary>
        private readonly IBalanceModeManager _balanceModeManager;

        /// <summary>
        /// The activity handling internal standard adjustment.
        /// </summary>
        private readonly IInternalStandardAdjustment _internalStandardAdjustment;

        /// <summary>
        /// Snapshots taken during initialization so the record can compare start and end status in
        /// Finish.
        /// </summary>
        private NamedRecordPart _balanceStartStatus;
        private NamedRecordPart _adjustmentStartStatus;
        
        private Mode _mode;
        private InternalWeightTestState _internalWeightTestState;

        /// <summary>
        /// Gets the name of the activity
        /// </summary>
        public override string Name
        {
            get { return Lars3.Balance.Properties.Text.InternalWeightTestTitle; }
        }

        /// <summary>
        /// Gets the checklist options of the activity
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get
            {
                return CreateOptions();
            }
        }


        /// <summary>
        /// Creates checklist options
        /// </summary>
        /// <returns>the options</returns>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new[]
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
                }
            };
        }

        /// <summary>
        /// Gets the checklist items
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        /// <summary>
        /// Gets the core instance
        /// </summary>
        protected ICore Core
        {
            get { return _core; }
        }

        /// <summary>
        /// The number of weights in use
        /// </summary>
        public int NumberOfWeights { get; private set; }

        public Mode Mode
        {
            get { return _mode;  }
            private set
            {
                if (value == _mode) return;
                _mode = value;
                RaisePropertyChanged(nameof(Mode));
            }
        }

        public InternalWeightTestState InternalWeightTestState
        {
            get { return _internalWeightTestState; }
            private set
            {
                if (value == _internalWeightTestState) return;
                _internalWeightTestState = value;
                RaisePropertyChanged(nameof(InternalWeightTestState));
            }
        }

        protected InternalWeightBaseTestActivity(IBuiltInWeights builtInWeights, 
                                                 IRecordService recordService,
                                                 IBalance balance, 
                                                 ICore core,
                                                 IBalanceModeManager balanceModeManager,
                                                 IInternalStandardAdjustment internalStandardAdjustment)
            : base(ChecklistActivityState.Started, recordService)
        {
            if (builtInWeights == null) throw new ArgumentNullException("builtInWeights");
            if (recordService == null) throw new ArgumentNullException("recordService");
            if (balance == null) throw new ArgumentNullException("balance");
            if (core == null) throw new ArgumentNullException("core");
            if (balanceModeManager == null) throw new ArgumentNullException(nameof(balanceModeManager));
            
            _builtInWeights = builtInWeights;
            _recordService = recordService;
            _balance = balance;
            _core = core;
            _balanceModeManager = balanceModeManager;
            _internalStandardAdjustment = internalStandardAdjustment;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();

            try
            {
                // Only an approved model with an internal standard adjustment available can use
                // the fallback; a null adjustment skips the balance query entirely.
                var isApprovedModel = _internalStandardAdjustment != null && await _balance.IsApprovedModel(cancellationToken);
                if (isApprovedModel)
                {
                    var balanceMode = await _balance.GetBalanceModeAsync(cancellationToken);

                    // In user mode an approved balance switches to the internal adjustment
                    // fallback; otherwise Mode keeps its default value.
                    if (balanceMode == BalanceMode.User)
                    {
                        // Balance is out of service, but model approved to use internal standard.
                        Mode = Mode.InternalAdjustmentFallback;
                        InternalWeightTestState = InternalWeightTestState.AwaitingFallbackStart;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while querying the balance is shown as the instrument-busy message,
                // with the cause kept as inner exception.
                throw new Exception(Lars3.Balance.Properties.Text.InstrumentBusyInstruction, e);
            }

            // The start status must be read before base initialization so Finish can append it
            // later.
            _balanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(_balance, cancellationToken);
            _adjustmentStartStatus = await RecordHelper.GetAdjustmentStatusAtStartAsync(_balance, cancellationToken);

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Event raised when the activity is activated
        /// (begins executing)
        /// </summary>
        /// <param name="cancellationToken">token signaling when an operation should be cancelled</param>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            try
            {
                if (Mode == Mode.InternalStandardAdjustment)
                {
                    try
                    {
                        // Approved models need service mode; the callback shows the mode switch
                        // wait state while switching.
                        if (await _balance.IsApprovedModel(cancellationToken))
                        {
                            await _balanceModeManager.EnsureModeAsync(
                                BalanceMode.Service, 
                                state => State = ChecklistActivityState.SwitchingMode, 
                                cancellationToken);

                            State = ChecklistActivityState.Started;
                        }

                        NumberOfWeights = await _builtInWeights.GetNumberOfWeights(cancellationToken);
                        RaisePropertyChanged(nameof(NumberOfWeights));

                        // The display is optional; _closeToolOnExit is set only when it started,
                        // so deactivation stops only a tool this activity started.
                        try
                        {
                            await StartBalanceDisplay(cancellationToken);
                            _closeToolOnExit = true;
                        }
                        catch (Exception)
                        {
                            // do not let a missing balance display stop the activity
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        Result = ExecutorResult.NotAvailable;
                        State = ChecklistActivityState.Finished;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Rethrown so cancellation is not wrapped into the instrument-busy exception
                // below.
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(Lars3.Balance.Properties.Text.InstrumentBusyInstruction, e);
            }

            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// Event raised when the activity is deactivated
        /// </summary>
        protected override void OnDeactivate()
        {
            if (_closeToolOnExit)
            {
                try
                {
                    _core.StopTool(typeof(BalanceDisplay).FullName);
                }
                catch (Exception)
                {
                    // balance display is not critical to function
                }
            }

            // Deinitializes after the display is stopped, whether or not stopping succeeded.
            OnDeinitialize();
        }

        /// <summary>
        /// Removes all built-in weights when the activity is cancelled
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            try
            {
                // Weights are only loaded in the internal standard adjustment mode, so only then
                // are they removed.
                if (Mode == Mode.InternalStandardAdjustment)
                {
                    await _builtInWeights.ApplyWeight(CancellationTokenSource.Token, BuiltInWeight.None);
                }
            }
            catch (Exception)
            {
                // removing all weights is considered non-critical if it fails
                // in this case (weight is removed after 2 minutes by the balance)
            }

            await base.OnCancelAsync();
        }
        protected override void OnReset()
        {
            // The checklist has one item whose options are Pass at index 0 and Fail at index 1;
            // StartInternalAdjustment relies on this order.
            _items = new[] { new ChecklistItem("A)", "InternalWeightTest", "Balance:InternalWeightTest", CreateOptions()) };
            base.OnReset();
        }

        /// <summary>
        /// Weight the balance up
        /// </summary>
        public async Task WeightUpAsync()
        {
            // Weighting up means removing all built-in weights (None).
            CurrentTask = _builtInWeights.ApplyWeight(CancellationTokenSource.Token, BuiltInWeight.None);
            await CurrentTask;
        }

        /// <summary>
        /// Weight the balance down
        /// </summary>
        public async Task WeightDownAsync()
        {
            CurrentTask = _builtInWeights.ApplyWeight(CancellationTokenSource.Token, BuiltInWeight.All);
            await CurrentTask;
        }

        /// <summary>
        /// Weight the first weight down
        /// </summary>
        public async Task WeightOneDownAsync()
        {
            CurrentTask = _builtInWeights.ApplyWeight(CancellationTokenSource.Token, BuiltInWeight.First);
            await CurrentTask;
        }

        /// <summary>
        /// Weight the second weight down
        /// </summary>
        public async Task WeightTwoDownAsync()
        {
            CurrentTask = _builtInWeights.ApplyWeight(CancellationTokenSource.Token, BuiltInWeight.Second);
            await CurrentTask;
        }

        /// <summary>
        /// Start the internal adjustment process with test weights.
        /// This overwrites any previous adjustments.
        /// </summary>
        public async Task StartInternalAdjustment()
        {
            // Whatever the outcome, the finally block ends in AdjustmentDone and UserInput, so the
            // technician can always record a result.
            InternalWeightTestState = InternalWeightTestState.AdjustmentRunning;
            try
            {
                CurrentTask =  _internalStandardAdjustment.ExecuteAsync(CancellationTokenSource.Token);
                await CurrentTask;

                // A successful run pre-checks Pass; a failure pre-checks Fail and still rethrows
                // to the caller.
                _items.First().Options[0].IsChecked = true;
            }
            catch
            {
                _items.First().Options[1].IsChecked = true;
                throw;
            } 
            finally
            {
                // Result is copied from the adjustment even when it failed; Finish can overwrite
                // it from the checked option.
                Result = _internalStandardAdjustment.Result;
                InternalWeightTestState = InternalWeightTestState.AdjustmentDone;
                State = ChecklistActivityState.Started;
            }
        }

        /// <summary>
        /// Record all relevant data in the record
        /// </summary>
        public override async Task Finish()
        {
            // Restore balance mode.

            try
            {
                // Switching on again restores the balance; a failure here does not prevent
                // recording.
                await _balance.SwitchBalanceOnAsync(CancellationTokenSource.Token);
            }
            catch (Exception)
            {
                // Just switching on is not important, the result is already tested.
            }

            State = ChecklistActivityState.Finishing;

            try
            {
                if (Mode == Mode.InternalStandardAdjustment)
                {
                    // Removes the weights before the end status is read, so the record shows the
                    // balance unloaded.
                    CurrentTask = _builtInWeights.ApplyWeight(CancellationTokenSource.Token, BuiltInWeight.None);
                    await CurrentTask;
                }
            }
            catch (Exception)
            {
                // just try turning the weights off (this will timeout within 2 minutes on it's own in
                // case there is an instrument communication error
            }

            _recordService.StartRecord(GetType().FullName);
            _recordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
            _recordService.AppendPart(_balanceStartStatus);
            _recordService.AppendPart(_adjustmentStartStatus);
            // End status is read after restoring, pairing with the start snapshots appended above.
            _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(_balance, CancellationTokenSource.Token));
            _recordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(_balance, CancellationTokenSource.Token));

            var record = new FormattedResult();
            record.AppendTitle(new Title() { Key = "Balance:OverallResultsTitle" });

            // The last checked option decides Result; with none checked, Result keeps its earlier
            // value.
            foreach (var option in _items.First().Options)
            {
                if (option.IsChecked)
                {
                    record.AppendParameter(new Parameter { Key = "Balance:InternalWeightTest", Value = option.Name });
                    Result = option.RelatedResult;
                }
            }

            // Only a non-blank remark is recorded, e.g. "  " is skipped; Remark must not be null
            // here.
            if (Remark.Trim() != string.Empty)
            {
                record.AppendParameter(new Parameter2 { Key = "Balance:RemarksTitle", Value = Remark });
            }

            _recordService.AppendPart(record);

            // The record is finished before the state changes to EndOfActivity and completion is
            // raised.
            _recordService.FinishRecord();

            State = ChecklistActivityState.Finished;

            RaiseCompleted();
            await Task.FromResult(0);
        }

        /// <summary>
        /// Prepares the Display tool to be run in the used context
        /// and runs it. Override to prepare in a balance type-specific way.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected virtual async Task StartBalanceDisplay(CancellationToken cancellationToken)
        {
            await _core.StartToolAsync(typeof (BalanceDisplay).FullName);
        }
    }
}
