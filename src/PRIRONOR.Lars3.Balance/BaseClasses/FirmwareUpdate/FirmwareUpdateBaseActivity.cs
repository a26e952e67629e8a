using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.BaseClasses.FirmwareUpdate
{
    /// <summary>
    /// Firmware update of a balance: activation reads the hardware identification (the updater's
    /// first step) and lists the firmwares of the archive that fit it and the interfaces;
    /// <see cref="UpdateAsync"/> hands the selected firmware to the updater and runs its steps
    /// until the update has finished or failed, then writes the record.
    /// </summary>
    public class FirmwareUpdateBaseActivity : BaseActivity
    {
        private static readonly ILogger Logger = new Logger();

        private readonly IFirmwareUpdater _firmwareUpdater;
        private readonly IFirmwareArchive _firmwareArchive;
        private readonly IRecordService _recordService;
        private readonly IBalanceInfo _balanceInfo;
        private ObservableCollection<IFirmware> _firmwares = new ObservableCollection<IFirmware>();
        private IFirmware _selectedFirmware;
        private IEnumerable<string> _availableInterfaceNames;
        private bool _updateStarted;

        public FirmwareUpdateBaseActivity(IFirmwareUpdater firmwareUpdater, IFirmwareArchive firmwareArchive, IRecordService recordService, IBalanceInfo balanceInfo)
        {
            if (firmwareUpdater == null)
            {
                throw new ArgumentNullException(nameof(firmwareUpdater));
            }

            if (firmwareArchive == null)
            {
                throw new ArgumentNullException(nameof(firmwareArchive));
            }

            if (recordService == null)
            {
                throw new ArgumentNullException(nameof(recordService));
            }

            _firmwareUpdater = firmwareUpdater;
            _firmwareArchive = firmwareArchive;
            _recordService = recordService;
            _balanceInfo = balanceInfo;
            _firmwareUpdater.PropertyChanged += FirmwareUpdater_PropertyChanged;
        }

        public override string Name => PRIRONOR.Lars3.Properties.Text.FirmwareUpdateTitle;

        /// <summary>
        /// NotStarted until <see cref="UpdateAsync"/> runs (the identification read on activation
        /// does not count), then the updater's state.
        /// </summary>
        public FirmwareUpdaterState State => _updateStarted ? _firmwareUpdater.State : FirmwareUpdaterState.NotStarted;

        public int Progress => _firmwareUpdater.Progress;

        public string Identification => _firmwareUpdater.Identification;

        /// <summary>
        /// The instruction before the update starts.
        /// </summary>
        public string Instruction => SelectedFirmware == null ? Text.SelectFirmwareInstruction : Text.StartFirmwareUpdateInstruction;

        public ObservableCollection<IFirmware> Firmwares
        {
            get { return _firmwares; }
            private set
            {
                _firmwares = value;
                RaisePropertyChanged(nameof(Firmwares));
            }
        }

        public IFirmware SelectedFirmware
        {
            get { return _selectedFirmware; }
            set
            {
                _selectedFirmware = value;
                RaisePropertyChanged(nameof(SelectedFirmware));
                RaisePropertyChanged(nameof(Instruction));
            }
        }

        public IEnumerable<string> AvailableInterfaceNames
        {
            get { return _availableInterfaceNames; }
            private set
            {
                _availableInterfaceNames = value;
                RaisePropertyChanged(nameof(AvailableInterfaceNames));
            }
        }

        public string InterfaceName
        {
            get { return _firmwareUpdater.InterfaceName; }
            set
            {
                _firmwareUpdater.InterfaceName = value;
                RaisePropertyChanged(nameof(InterfaceName));
            }
        }

        public override bool HasUnsavedData => State != FirmwareUpdaterState.NotStarted && State != FirmwareUpdaterState.UpdateFinished && State != FirmwareUpdaterState.UpdateFailed;

        /// <summary>
        /// The updater (a new one for each activity) reads the identification in its first step, so
        /// that the archive lists the firmwares of this hardware only.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            AvailableInterfaceNames = _firmwareUpdater.AvailableInterfaceNames?.ToList();

            try
            {
                await _firmwareUpdater.ProceedAsync(cancellationToken);
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }

            await _firmwareArchive.InitializeAsync(_firmwareUpdater.Identification, cancellationToken);
            Firmwares = new ObservableCollection<IFirmware>(_firmwareArchive.Firmwares ?? Enumerable.Empty<IFirmware>());
            SelectedFirmware = Firmwares.Count == 1 ? Firmwares[0] : null;
        }

        /// <summary>
        /// Runs the updater step by step until it has finished, failed or stops advancing. A
        /// failure is logged and recorded; it does not escape.
        /// </summary>
        public async Task UpdateAsync()
        {
            _firmwareUpdater.Firmware = SelectedFirmware;
            _updateStarted = true;
            try
            {
                while (State != FirmwareUpdaterState.UpdateFinished && State != FirmwareUpdaterState.UpdateFailed)
                {
                    FirmwareUpdaterState before = State;
                    await _firmwareUpdater.ProceedAsync(CancellationTokenSource.Token);
                    if (State == before)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Firmware update failed", e);
            }

            Result = State == FirmwareUpdaterState.UpdateFinished ? ExecutorResult.Passed : ExecutorResult.Failed;
            CreateRecord();
            RaisePropertyChanged(nameof(State));
        }

        public void Finish()
        {
            RaiseCompleted();
        }

        private void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);
            var record = new FormattedResult();
            record.AppendTitle(new Title { Key = "Base:FirmwareUpdateTitle" });
            record.AppendParameter(new Parameter { Key = "Balance:Model", Value = _balanceInfo?.ModelName });
            record.AppendParameter(new Parameter { Key = "Balance:Name", Value = SelectedFirmware?.Name });
            record.AppendParameter(new Parameter { Key = "Balance:SoftwareVersion", Value = SelectedFirmware?.Version });
            record.AppendParameter(new Parameter { Key = "Balance:Result", Value = Result.ToString() });
            _recordService.AppendPart(record);
            _recordService.FinishRecord(null);
        }

        private void FirmwareUpdater_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _firmwareUpdater.PropertyChanged -= FirmwareUpdater_PropertyChanged;
            }

            base.Dispose(disposing);
        }
    }
}
