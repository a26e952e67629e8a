/*
 * Runs the workflow that downloads one type data set into a Modular or Compact balance.
 * OnInitializeAsync loads the local type data store, reads the hardware ID, switches the balance
 * on and works out whether the model is approved. OnActivatedAsync switches to service mode for
 * approved models, reads the quality code bitmask, resolves the main and terminal models, TDNRs
 * and their deduplicated set arrays, and then waits for a selection. Assigning SelectedTypeDataSet
 * moves State to Selected, which DownloadSelectedTypeSet requires; a successful download writes a
 * record and leaves ReadyToFinish, which Finish requires. Every change to State raises
 * PropertyChanged, and the loader's progress is forwarded the same way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;

using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    public class TypeDataBaseActivity : Activity.BaseActivity
    {
        /// <summary>
        /// Backing field for State; it starts at the enum's default value until OnInitializeAsync
        /// sets Initializing.
        /// </summary>
        private TypeDataActivityState _state;
        private string _model;
        private BalanceModel _mainModel;
        private BalanceModel _terminalModel;
        private TypeDataSet _selectedTypeDataSet;
        private Tdnr _mainTdnr;
        private Tdnr _terminalTdnr;
        private readonly IBalanceInfo _balanceInfo;
        private readonly IBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;
        private readonly ITypeDataStore _typeDataStore;
        private readonly ITypeDataBaseLoader _typeDataLoader;
        private readonly IBalanceModelDecomposer _decomposer;
        private readonly IEventNotifier _eventNotifier;
        private readonly IRecordService _recordService;
        /// <summary>
        /// Bitmask read from the balance in OnActivatedAsync; bit n-1 set means sets whose TDNR
        /// quality code is n may be loaded.
        /// </summary>
        protected uint _qualityCode;
        private string _searchText;
        /// <summary>
        /// Set in OnInitializeAsync and read in OnActivatedAsync to decide whether to switch into
        /// service mode first.
        /// </summary>
        private bool isApprovedModel;

        /// <summary>
        /// Activity name.
        /// </summary>
        public override string Name { get { return Text.TypeDataTitle; } }

        /// <summary>
        /// Current state of activity.
        /// </summary>
        public TypeDataActivityState State
        {
            get { return _state; }
            set
            {
                // Notifies only on a real change, so assigning the current state again raises no
                // PropertyChanged.
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Design Model of activity.
        /// </summary>
        public string Model
        {
            get { return _model; }
            set
            {
                if (value != _model)
                {
                    _model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// Main model.
        /// </summary>
        public BalanceModel MainModel
        {
            get { return _mainModel; }
            set
            {
                // Compares references, so a distinct but equal model instance still replaces the
                // old one and notifies.
                if (ReferenceEquals(value, _mainModel)) return;
                _mainModel = value;
                RaisePropertyChanged("MainModel");
            }
        }

        /// <summary>
        /// Terminal model.
        /// </summary>
        public BalanceModel TerminalModel
        {
            get { return _terminalModel; }
            set
            {
                if (ReferenceEquals(value, _terminalModel)) return;
                _terminalModel = value;
                RaisePropertyChanged("TerminalModel");
            }
        }

        /// <summary>
        /// Selected type data set.
        /// </summary>
        public TypeDataSet SelectedTypeDataSet
        {
            get { return _selectedTypeDataSet; }
            set
            {
                if (!ReferenceEquals(_selectedTypeDataSet, value))
                {
                    _selectedTypeDataSet = value;
                    RaisePropertyChanged("SelectedTypeDataSet");

                    // Clearing the selection to null leaves State unchanged, while choosing any
                    // set moves State to Selected, which unlocks DownloadSelectedTypeSet.
                    if (_selectedTypeDataSet != null)
                    {
                        State = TypeDataActivityState.Selected;
                    }
                }
            }
        }

        /// <summary>
        /// Main tdnr.
        /// </summary>
        public Tdnr MainTdnr
        {
            get { return _mainTdnr; }
            set
            {
                if (value != _mainTdnr)
                {
                    _mainTdnr = value;
                    RaisePropertyChanged("MainTdnr");
                }
            }
        }

        /// <summary>
        /// Terminal tdnr.
        /// </summary>
        public Tdnr TerminalTdnr
        {
            get { return _terminalTdnr; }
            set
            {
                if (value != _terminalTdnr)
                {
                    _terminalTdnr = value;
                    RaisePropertyChanged("TerminalTdnr");
                }
            }
        }

        /// <summary>
        /// List of type data sets for main model.
        /// </summary>
        public TypeDataSet[] MainTypeDataSets { get; set; }

        /// <summary>
        /// List of type data sets for terminal model.
        /// </summary>
        public TypeDataSet[] TerminalTypeDataSets { get; set; }

        /// <summary>
        /// Tests whether the set's TDNR quality code has its bit set in the mask; for example, code
        /// 3 gives shift 2 and bit 4, so mask 5 passes (5 &amp; 4 = 4) and mask 3 fails.
        /// </summary>
        private static bool CheckQualityCode(TypeDataSet typeDataSet, uint qualityCode)
        {
            // A non-positive code means the set carries no quality restriction.
            if (typeDataSet.Tdnr.QualityCode <= 0)
            {
                return true;
            }

            var shift = typeDataSet.Tdnr.QualityCode - 1;
            uint bit = 1;
            // Builds 2 to the power of shift by repeated doubling.
            for (var i = 0; i < shift; i++)
            {
                bit *= 2;
            }

            return (qualityCode & bit) == bit;
        }

        /// <summary>
        /// True if Modular Balance, false if Compact.
        /// </summary>
        public bool IsModularBalance { get; private set; }

        /// <summary>
        /// Progress percentage in percent.
        /// </summary>
        public int ProgressPercent { get { return _typeDataLoader.ProgressPercent; } }

        /// <summary>
        /// Balance information service.
        /// </summary>
        protected IBalanceInfo BalanceInfo
        {
            get { return _balanceInfo; }
        }

        /// <summary>
        /// Web service bindings for Compact or Modular balance.
        /// </summary>
        protected IBalance Balance
        {
            get { return _balance; }
        }

        /// <summary>
        /// Balance mode manager.
        /// </summary>
        protected IBalanceModeManager BalanceModeManager
        {
            get { return _balanceModeManager; }
        }

        /// <summary>
        /// Local type data base.
        /// </summary>
        public ITypeDataStore TypeDataStore
        {
            get { return _typeDataStore; }
        }

        /// <summary>
        /// Decomposer for modular balances.
        /// </summary>
        protected IBalanceModelDecomposer Decomposer
        {
            get { return _decomposer; }
        }

        /// <summary>
        /// Check whether state machine is ready to download type data
        /// according to the current Quality Code value.
        /// </summary>
        public bool IsQualityCodeOk()
        {
            // TT sets skip the quality check entirely.
            if (this.SelectedTypeDataSet?.Key == TypeDataSetKey.TT) return true;

            // The check applies only when the balance's own main TDNR has a positive quality code
            // and a set is selected; the code tested is the selected set's, against the mask read
            // from the balance.
            if (MainTdnr != null && MainTdnr.QualityCode > 0 && _selectedTypeDataSet != null)
            {
                if (!CheckQualityCode(_selectedTypeDataSet, _qualityCode))
                {
                    // The state change is the side effect callers rely on; DownloadSelectedTypeSet
                    // simply returns when this yields false.
                    State = TypeDataActivityState.QualityCodeMismatch;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check whether state machine is ready to download type data
        /// according to the current ClusterCode.
        /// </summary>
        public bool IsClusterCodeOk()
        {
            // TT sets skip the cluster check as well.
            if (this.SelectedTypeDataSet?.Key == TypeDataSetKey.TT) return true;

            // SelectedBalanceModel and HwID must already be set; a null SelectedBalanceModel
            // throws a NullReferenceException here.
            var isOk = this.SelectedBalanceModel.Filter(this.SelectedTypeDataSet, this.HwID);

            if (!isOk)
            {
                State = TypeDataActivityState.ClusterCodeMismatch;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Current search type.
        /// </summary>
        public SearchType SelectedSearchType { get; set; }

        /// <summary>
        /// Search key.
        /// </summary>
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                // Null is accepted; a value longer than 30 characters throws, and the stored text
                // is left unchanged.
                if (value != null)
                {
                    if (value.Length > 30)
                    {
                        throw new ArgumentException(string.Format(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionMaxCharacters, 30));
                    }
                }

                _searchText = value;
            }
        }

        /// <summary>
        /// List of models of active balance.
        /// </summary>
        public List<BalanceModel> BalanceModelsList = new List<BalanceModel>();

        /// <summary>
        /// The list of model partial data sets.
        /// </summary>
        public List<TypeDataSet> TypeDataSetList = new List<TypeDataSet>();

        /// <summary>
        /// Current model.
        /// </summary>
        public BalanceModel SelectedBalanceModel { get; set; }

        /// <summary>
        /// Balance hardware identification.
        /// </summary>
        public string HwID { get; set; }

        /// <summary>
        /// One logger shared by every instance and subclass.
        /// </summary>
        protected static readonly ILogger Logger = new Logger();

        public TypeDataBaseActivity(
            IBalanceInfo balanceInfo,
            IBalance balance,
            IBalanceModeManager balanceModeManager,
            IBalanceModelDecomposer decomposer,
            ITypeDataStore typeDataStore,
            ITypeDataBaseLoader typeDataLoader,
            IEventNotifier eventNotifier,
            IRecordService recordService)
        {
            if (balanceInfo == null) throw new ArgumentNullException("balanceInfo");
            if (balance == null) throw new ArgumentNullException("balance");
            // The balance must implement one of the two interfaces because later code casts to
            // IModularBalance or ICompactBalance based on IsModularBalance.
            if (!(balance is IModularBalance || balance is ICompactBalance))
                throw new ArgumentException("balance");
            if (decomposer == null) throw new ArgumentNullException("decomposer");
            if (typeDataStore == null) throw new ArgumentNullException("typeDataStore");
            if (typeDataLoader == null) throw new ArgumentNullException("typeDataLoader");
            if (eventNotifier == null) throw new ArgumentNullException("eventNotifier");
            if (recordService == null) throw new ArgumentNullException("recordService");

            _balanceInfo = balanceInfo;
            _balance = balance;
            _balanceModeManager = balanceModeManager;
            _decomposer = decomposer;
            _typeDataStore = typeDataStore;
            _typeDataLoader = typeDataLoader;
            _eventNotifier = eventNotifier;
            _recordService = recordService;

            // Fixed once here; it chooses between bridge/terminal and single-TDNR handling in
            // InitializeTDNRsAsync.
            IsModularBalance = _balance is IModularBalance;

            // ProgressPercent reads through to the loader, so its change events are re-raised from
            // this activity.
            _typeDataLoader.PropertyChanged += _typeDataLoader_PropertyChanged;

            SelectedSearchType = SearchType.SearchByTypeName;
        }

        private void _typeDataLoader_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only progress changes are forwarded; other loader properties are ignored.
            if (e.PropertyName == "ProgressPercent")
            {
                RaisePropertyChanged("ProgressPercent");
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            State = TypeDataActivityState.Initializing;

            try
            {
                // Initialize runs on the thread pool; the model list is copied from the store only
                // after it completes.
                await Task.Run(() => _typeDataStore.Initialize(), cancellationToken);
                this.BalanceModelsList = this.TypeDataStore.BalanceModels.ToList();

                this.HwID = await _balance.GetHardwareIdentification(cancellationToken);
            }
            catch (ConnectorException)
            {
                // Connector failures surface as ConnectionRequiredException, while cancellation is
                // swallowed so the steps below still run.
                throw new ConnectionRequiredException();
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                Logger.Error("Balance data loading failed.", e);
                throw;
            }

            // A failure to switch the balance on is ignored.
            try { await this.Balance.SwitchBalanceOnAsync(cancellationToken); }
            catch { }

            this.isApprovedModel = _balanceInfo.IsApprovedModel;
            // The balance is queried only when the stored info does not already mark the model
            // approved.
            if (!this.isApprovedModel)
            {
                try { this.isApprovedModel = await this.Balance.IsApprovedModel(cancellationToken); }
                catch (ConnectorException) { this.State = TypeDataActivityState.Finished; }
                catch (CommandFailedException) { this.isApprovedModel = false; }
                catch (Exception e) { throw new Exception(Text.InstrumentBusyInstruction, e); }
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Unapproved models, and those already marked Finished during initialization, are not
            // switched to service mode.
            if (this.isApprovedModel && this.State != TypeDataActivityState.Finished)
            {
                await this.SwitchBalanceMode(cancellationToken);
            }

            try
            {
                // Uses the activity's own token source rather than the cancellationToken
                // parameter.
                this._qualityCode = await this.Balance.GetQualityCodeAsync(this.CancellationTokenSource.Token);
            }
            catch (ConnectorException exception)
            {
                Logger.Error(exception.Message);
                throw new ConnectionRequiredException();
            }
            catch (OperationCanceledException exception)
            {
                // On cancellation, _qualityCode keeps its previous value and activation continues.
                Logger.Error(exception.Message);
            }
            catch (Exception exception)
            {
                Logger.Error(exception.Message);
                throw;
            }


            await this.InitializeTDNRsAsync(cancellationToken);

            State = TypeDataActivityState.AwaitingSelection;
        }

        protected virtual async Task InitializeTDNRsAsync(CancellationToken cancellationToken)
        {
            this.Model = this._balanceInfo.ModelName;

            try
            {
                // Compact balances look up their model name directly, while modular ones map it to
                // the bridge model through the decomposer.
                var search = this.Model;
                if (this.IsModularBalance)
                {
                    search = (this._decomposer as IModularBalanceModelDecomposer).GetBridgeModelByBalanceModel(this.Model);
                }

                this.MainModel = this._typeDataStore.SearchModel(search);
            }
            catch (Exception exception)
            {
                // A failed lookup is only logged, so MainModel keeps its previous value.
                Logger.Error(exception);
            }

            if (this.IsModularBalance)
            {
                var search = (this._decomposer as IModularBalanceModelDecomposer).GetTerminalModelByBalanceModel(this.Model);

                try
                {
                    this.TerminalModel = this._typeDataStore.SearchModel(search);
                }
                catch (Exception exception)
                {
                    Logger.Error(exception);
                }
            }

            try
            {
                if (this.IsModularBalance)
                {
                    this.MainTdnr = await (this._balance as IModularBalance).GetBridgeTdnrAsync(cancellationToken);
                    this.TerminalTdnr = await (this._balance as IModularBalance).GetTerminalTdnrAsync(cancellationToken);
                }
                else
                {
                    this.MainTdnr = await (this._balance as ICompactBalance).GetTdnrAsync(cancellationToken);
                }

                // Duplicates by TDNR are collapsed, keeping the first set found; main sets are
                // filtered by hardware ID, terminal sets are not, and a null model gives a null
                // array.
                this.MainTypeDataSets = this.MainModel?.TypeDataSetsByHwId(this.HwID).GroupBy(o => o.Tdnr).Select(group => group.First()).ToArray();
                this.TerminalTypeDataSets = this.TerminalModel?.AllTypeDataSets.GroupBy(o => o.Tdnr).Select(group => group.First()).ToArray();
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (OperationCanceledException) { }
            catch (Exception exception)
            {
                Logger.Error(exception);
                throw new Exception(Text.InstrumentBusyInstruction, exception);
            }
        }

        public async Task DownloadSelectedTypeSet()
        {
            // Download is allowed from Selected, or from DownloadFailed for a retry.
            if (State != TypeDataActivityState.Selected && State != TypeDataActivityState.DownloadFailed)
            {
                throw new InvalidOperationException();
            }

            try
            {
                // Service mode is ensured first, since the mode callback also drives State.
                await SwitchBalanceMode(CancellationTokenSource.Token);

                // IsQualityCodeOk has already set QualityCodeMismatch when it fails.
                if (!IsQualityCodeOk())
                {
                    return;
                }

                State = TypeDataActivityState.Downloading;
                //Execution of a group download command.
                //So CancellationToken.None is required.
                await _typeDataLoader.Load(SelectedTypeDataSet, CancellationToken.None);
                // Result must be set before CreateRecord, which writes it into the record's
                // success line.
                Result = ExecutorResult.Passed;
                State = TypeDataActivityState.ReadyToFinish;
                CreateRecord();
            }
            catch (OperationCanceledException)
            {
                // Cancellation returns to Selected so the user can try again.
                State = TypeDataActivityState.Selected;
            }
            catch (ConnectorException)
            {
                // A lost connection after 100 % progress counts as passed, though no record is
                // created on this path; ConnectionRequiredEvent is published either way.
                if (_typeDataLoader.ProgressPercent == 100)
                {
                    Result = ExecutorResult.Passed;
                    State = TypeDataActivityState.ReadyToFinish;
                }
                else
                {
                    State = TypeDataActivityState.Selected;
                }

                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception exception)
            {
                // Any other failure leaves DownloadFailed, which permits a retry, and is rethrown
                // to the caller.
                Result = ExecutorResult.Failed;
                State = TypeDataActivityState.DownloadFailed;
                Logger.Error("Type data loading failed.", exception);
                throw;
            }
        }

        protected virtual async Task SwitchBalanceMode(CancellationToken cancellationToken)
        {
            // The callback maps the manager's outcome onto State: Switched gives
            // BalanceModeSwitched, and any other outcome gives BalanceModeLocalMode. The
            // activity's own token is used, not the parameter.
            await _balanceModeManager.EnsureModeAsync(BalanceMode.Service,
                state =>
                {
                    State = state == BalanceModeManagerState.Switched
                        ? TypeDataActivityState.BalanceModeSwitched
                        : TypeDataActivityState.BalanceModeLocalMode;
                },
                CancellationTokenSource.Token
                );
        }

        protected virtual void CreateRecord()
        {
            // The record is keyed by the runtime type's full name, so subclasses produce records
            // under their own names.
            _recordService.StartRecord(GetType().FullName);

            var result = new FormattedResult();

            result.AppendTitle(new Title { Key = "Balance:Data" });
            // Requires SelectedTypeDataSet and its BalanceModel to be non-null.
            result.AppendParameter(new Parameter { Key = "Balance:Tdnr", Value = SelectedTypeDataSet.Tdnr.ToString() });
            result.AppendParameter(new Parameter { Key = "Balance:TypeDefinitionName", Value = SelectedTypeDataSet.BalanceModel.Designation });

            // Parameters with an empty key and value sit between groups of entries.
            result.AppendParameter(new Parameter { Key = "", Value = "" });

            result.AppendParameter(new Parameter { Key = "Balance:Load", Value = "" });

            result.AppendParameter(new Parameter { Key = "", Value = "" });

            result.AppendParameter(
                new Parameter { Key = "Balance:Successful", Value = Result == ExecutorResult.Passed ? PRIRONOR.Lars3.Balance.Properties.Text.Yes : PRIRONOR.Lars3.Balance.Properties.Text.No });

            _recordService.AppendPart(result);
            _recordService.FinishRecord();
        }

        public void Finish()
        {
            // Only valid after a successful download; any other state throws.
            if (State != TypeDataActivityState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }

            State = TypeDataActivityState.Finished;

            // Completion is raised after State becomes Finished, so listeners see the final state.
            RaiseCompleted();
        }
    }
}
