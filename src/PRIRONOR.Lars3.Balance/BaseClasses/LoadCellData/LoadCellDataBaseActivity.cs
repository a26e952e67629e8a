using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData.Commands;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData
{
    /// <summary>
    /// Loads the load-cell data of a file into the balance. Activation reads the cell id of the
    /// balance (Downloading, then Ready); Proceed reads the chosen file (Ready to Loading), sends
    /// its commands and restarts the balance (Loading to Success or ErrorLoading), and at the end
    /// finishes the activity.
    /// </summary>
    public class LoadCellDataBaseActivity : BaseActivity
    {
        protected static readonly ILogger Logger = new Logger();

        protected readonly IBalance _balance;
        private readonly IArmService _armService;
        private readonly ITextCommandManager _textCommandManager;
        private readonly IRecordService _recordService;
        private readonly IBalanceModeManager _balanceModeManager;
        private readonly IEventNotifier _eventNotifier;
        private readonly ICore _core;

        private LoadCellDataState _state = LoadCellDataState.None;
        private string _fileName;
        private string _actCellId;
        private bool _isWrongFile;
        private CellDataCommandList _commandList;

        public LoadCellDataBaseActivity(IArmService armService, ITextCommandManager textCommandManager, IBalance balance,
            IRecordService recordService, IBalanceModeManager balanceModeManager, IEventNotifier eventNotifier, ICore core)
        {
            if (armService == null) throw new ArgumentNullException(nameof(armService));
            if (textCommandManager == null) throw new ArgumentNullException(nameof(textCommandManager));
            if (balance == null) throw new ArgumentNullException(nameof(balance));
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));
            if (balanceModeManager == null) throw new ArgumentNullException(nameof(balanceModeManager));
            if (core == null) throw new ArgumentNullException(nameof(core));

            _armService = armService;
            _textCommandManager = textCommandManager;
            _balance = balance;
            _recordService = recordService;
            _balanceModeManager = balanceModeManager;
            _eventNotifier = eventNotifier;
            _core = core;
        }

        public override string Name => Text.LoadCellData;

        protected IBalance Balance => _balance;

        protected ICore Core => _core;

        protected IEventNotifier EventNotifier => _eventNotifier;

        public LoadCellDataState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        /// <summary>
        /// The file to load; a new name clears the result of reading the previous one.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                _commandList = null;
                IsWrongFile = false;
                RaisePropertyChanged(nameof(FileName));
            }
        }

        public string ActCellId
        {
            get { return _actCellId; }
            set
            {
                _actCellId = value;
                RaisePropertyChanged(nameof(ActCellId));
            }
        }

        /// <summary>
        /// The cell id the file was written for; empty until a file is read.
        /// </summary>
        public string FileCellId => _commandList?.CellId ?? "";

        /// <summary>
        /// True when the chosen file is no load-cell data file.
        /// </summary>
        public bool IsWrongFile
        {
            get { return _isWrongFile; }
            private set
            {
                _isWrongFile = value;
                RaisePropertyChanged(nameof(IsWrongFile));
            }
        }

        /// <summary>
        /// Number of commands the balance rejected in the last load.
        /// </summary>
        public int ErrorCounter { get; private set; }

        public override bool HasUnsavedData => State == LoadCellDataState.Loading;

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            State = LoadCellDataState.Downloading;
            try
            {
                await _balance.SwitchBalanceOnAsync(cancellationToken);
            }
            catch (Exception)
            {
            }

            try
            {
                await TestAndSetCorrectBalanceMode(cancellationToken);
                ActCellId = await _balance.GetCellIdAsync(cancellationToken);
                State = LoadCellDataState.Ready;
            }
            catch (Exception)
            {
                State = LoadCellDataState.Error;
                throw;
            }
        }

        /// <summary>
        /// Switches to service mode where the balance needs it switched manually.
        /// </summary>
        protected async Task TestAndSetCorrectBalanceMode(CancellationToken cancellationToken)
        {
            if (await _balance.IsManualSwitchingToServiceModeRequired(cancellationToken))
            {
                await _balanceModeManager.EnsureModeAsync(BalanceMode.Service,
                    state => State = state == BalanceModeManagerState.ApprovalRequired ? LoadCellDataState.AwaitingApprovedModeSwitch : LoadCellDataState.SwitchingMode,
                    cancellationToken);
            }
        }

        /// <summary>
        /// async void: every failure is caught and turned into a state.
        /// </summary>
        public virtual async void Proceed()
        {
            switch (State)
            {
                case LoadCellDataState.Ready:
                    OpenFile();
                    break;

                case LoadCellDataState.Loading:
                    try
                    {
                        await LoadDataToBalance();
                        await RestartBalance();
                        Result = ExecutorResult.Passed;
                        State = LoadCellDataState.Success;
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                        Result = ExecutorResult.Failed;
                        State = LoadCellDataState.ErrorLoading;
                    }
                    break;

                case LoadCellDataState.Success:
                case LoadCellDataState.ErrorLoading:
                case LoadCellDataState.Error:
                    State = LoadCellDataState.Finished;
                    RaiseCompleted();
                    break;
            }
        }

        /// <summary>
        /// Reads <see cref="FileName"/>: a load-cell data file with at least two commands moves on
        /// to Loading, any other file sets <see cref="IsWrongFile"/>.
        /// </summary>
        private void OpenFile()
        {
            if (string.IsNullOrEmpty(FileName))
            {
                return;
            }

            try
            {
                _commandList = CellDataCommandList.Read(FileName, _armService);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                _commandList = null;
            }

            RaisePropertyChanged(nameof(FileCellId));
            if (_commandList == null || _commandList.ContentType != CellDataCommandList.LoadCellContentType || _commandList.Commands.Count < 2)
            {
                IsWrongFile = true;
                return;
            }

            State = LoadCellDataState.Loading;
        }

        /// <summary>
        /// Sends the commands of the file and writes the record with the balance and adjustment
        /// status before and after.
        /// </summary>
        protected async Task LoadDataToBalance()
        {
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtStartAsync(_balance, CancellationTokenSource.Token));
            _recordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtStartAsync(_balance, CancellationTokenSource.Token));

            ErrorCounter = 0;
            ErrorCounter = await _textCommandManager.LoadCommandListAsync(new List<string>(_commandList.Commands), CancellationTokenSource.Token);

            _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(_balance, CancellationToken.None));
            _recordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(_balance, CancellationToken.None));

            var record = new FormattedResult();
            record.AppendTitle(new Title { Key = "Balance:LoadCellData" });
            record.AppendParameter(new Parameter { Key = "Balance:FileToLoad", Value = FileName });
            _recordService.AppendPart(record);
            _recordService.FinishRecord(null);
        }

        /// <summary>
        /// Restarts the balance so it runs with the new data; where the restart breaks the
        /// connection, the core connects again.
        /// </summary>
        protected virtual async Task RestartBalance()
        {
            try
            {
                await _balance.RestartAsync(CancellationTokenSource.Token, true);
            }
            catch (ConnectorException e)
            {
                Logger.Error(e);
                if (_core.CoreState == CoreState.Connected)
                {
                    await _core.DisconnectAsync(CancellationTokenSource.Token);
                }

                await _core.ReconnectAsync(CancellationToken.None);
            }
        }
    }
}
