using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Record;
using Text = PRIRONOR.Lars3.Properties.Text;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.FirmwareUpdate
{
    /// <summary>
    /// Lists the firmware packages of the archive and copies the selected one (the folder holding
    /// its file) into the target folder, from which the Juno terminal installs it. Proceed moves
    /// from the selection to the copy and, once the copy ended, finishes the task.
    /// </summary>
    public class FirmwareUpdateActivity : BaseActivity
    {
        private readonly IFirmwareArchive _firmwareArchive;
        private readonly IRecordService _recordService;
        private FirmwareUpdateState _actFirmwareUpdateState;
        private IFirmware _selectedFirmware;
        private string _targetPathName;

        public FirmwareUpdateActivity(IFirmwareArchive firmwareArchive, IRecordService recordService)
        {
            if (firmwareArchive == null)
            {
                throw new ArgumentNullException(nameof(firmwareArchive));
            }

            _firmwareArchive = firmwareArchive;
            _recordService = recordService;
        }

        public override string Name => Text.FirmwareUpdateTitle;

        public ObservableCollection<IFirmware> Firmwares { get; } = new ObservableCollection<IFirmware>();

        public FirmwareUpdateState ActFirmwareUpdateState
        {
            get { return _actFirmwareUpdateState; }
            private set
            {
                _actFirmwareUpdateState = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Selecting a firmware (or none) is possible until the copy starts.
        /// </summary>
        public IFirmware SelectedFirmware
        {
            get { return _selectedFirmware; }
            set
            {
                _selectedFirmware = value;
                RaisePropertyChanged();
                if (ActFirmwareUpdateState == FirmwareUpdateState.WaitFirmwareSelectionState || ActFirmwareUpdateState == FirmwareUpdateState.FirmWareSelectedState)
                {
                    ActFirmwareUpdateState = value == null ? FirmwareUpdateState.WaitFirmwareSelectionState : FirmwareUpdateState.FirmWareSelectedState;
                }
            }
        }

        /// <summary>
        /// The folder the package is copied into; it must exist.
        /// </summary>
        public string TargetPathName
        {
            get { return _targetPathName; }
            set
            {
                if (string.IsNullOrWhiteSpace(value) || !Directory.Exists(value))
                {
                    throw new ArgumentException(value);
                }

                _targetPathName = value;
                RaisePropertyChanged();
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Without an identification the archive lists all its firmwares.
            await _firmwareArchive.InitializeAsync(null, cancellationToken);
            Firmwares.Clear();
            foreach (var firmware in _firmwareArchive.Firmwares)
            {
                Firmwares.Add(firmware);
            }

            ActFirmwareUpdateState = Firmwares.Count == 0 ? FirmwareUpdateState.NoFirmwareFoundState : FirmwareUpdateState.WaitFirmwareSelectionState;
            await base.OnActivateAsync(cancellationToken);
        }

        public async Task Proceed()
        {
            switch (ActFirmwareUpdateState)
            {
                case FirmwareUpdateState.FirmWareSelectedState:
                    await CopyFirmwareAsync(CancellationTokenSource.Token);
                    break;
                case FirmwareUpdateState.FirmwareDownloadDoneState:
                    Finish(ExecutorResult.Passed);
                    break;
                case FirmwareUpdateState.DownloadErrorState:
                case FirmwareUpdateState.FileAlreadyExistState:
                    Finish(ExecutorResult.Failed);
                    break;
                case FirmwareUpdateState.NoFirmwareFoundState:
                    Finish(ExecutorResult.NotAvailable);
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Copies the package folder of the selected firmware as a folder of the same name into the
        /// target folder; an existing one is not overwritten.
        /// </summary>
        private async Task CopyFirmwareAsync(CancellationToken cancellationToken)
        {
            if (TargetPathName == null)
            {
                throw new InvalidOperationException();
            }

            var source = Path.GetDirectoryName(SelectedFirmware.File);
            var target = Path.Combine(TargetPathName, Path.GetFileName(source));
            if (Directory.Exists(target))
            {
                ActFirmwareUpdateState = FirmwareUpdateState.FileAlreadyExistState;
                return;
            }

            ActFirmwareUpdateState = FirmwareUpdateState.DownloadFirmwareState;
            try
            {
                await Task.Run(() => CopyFolder(source, target, cancellationToken), cancellationToken);
                ActFirmwareUpdateState = FirmwareUpdateState.FirmwareDownloadDoneState;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                ActFirmwareUpdateState = FirmwareUpdateState.DownloadErrorState;
            }
        }

        private static void CopyFolder(string source, string target, CancellationToken cancellationToken)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                cancellationToken.ThrowIfCancellationRequested();
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }

            foreach (var folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)), cancellationToken);
            }
        }

        private void Finish(ExecutorResult result)
        {
            Result = result;
            _recordService.StartRecord(GetType().FullName);
            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new Title { Key = "Base:FirmwareUpdateTitle" });
            if (SelectedFirmware != null)
            {
                formattedResult.AppendParameter(new Parameter { Key = SelectedFirmware.Name, Value = SelectedFirmware.Version });
            }

            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord();
            RaiseCompleted();
        }
    }
}
