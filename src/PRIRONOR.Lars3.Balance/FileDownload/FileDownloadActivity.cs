/*
 * Drives the file download for a balance: activation reads the cell, analog PCB and serial number
 * identifiers from the device into both working and original fields, and selects the first
 * supported file type. The user may then edit the identifiers through validating setters and pick
 * a file type. DownloadAsync chooses the identifier that matches the selected type and hands it to
 * FileDownloader, moving State through Downloading to a final result. HasUnsavedData compares the
 * working values against the originals, so it only means something after activation has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Logging;
using Prism.Events;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.FileDownload
{
    /// <summary>
    /// Holds the file-download workflow state: the three device identifiers, the selected file type
    /// and the download state.
    /// </summary>
    public class FileDownloadActivity : BaseActivity
    {
        /// <summary>
        /// Upper length limit for each identifier; empty values are also rejected.
        /// </summary>
        private const int MaxLength = 20;

        /// <summary>
        /// Does the actual fetch and local storage; DownloadAsync delegates to it once it has
        /// picked the key.
        /// </summary>
        private readonly FileDownloader _fileDownloader;

        private readonly IBalance _balance;

        /// <summary>
        /// Holds the enum default until the first download starts, because nothing else assigns it.
        /// </summary>
        private FileDownloadState _state;

        private FileType _selectedFileType;

        public override string Name
        {
            get { return Text.FileDownloadTitle; }
        }

        /// <summary>
        /// Values read from the device at activation, used by HasUnsavedData to spot edits.
        /// </summary>
        private string _originalCellId = "";
        private string _originalAnalogPcbId = "";
        private string _originalSerialNumber = "";

        private string _cellId = "";
        private string _analogPcbId = "";
        private string _serialNumber = "";

        public FileDownloadActivity(IBalance balance, FileDownloader fileDownloader, IFileTypes fileTypes)
        {
            _balance = balance;
            _fileDownloader = fileDownloader;
            // Captured once here; activation and HasUnsavedData both call First() on it, so an
            // empty sequence makes them throw.
            SupportedFileTypes = fileTypes.SupportedFileTypes;
        }

        public FileDownloadState State
        {
            get { return _state; }
            private set
            {
                // Notifies only on a real change, so setting the same state twice raises no event.
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// The setter throws ArgumentException on empty or over-long input; the view model's
        /// validation relies on this.
        /// </summary>
        public string CellId
        {
            get
            {
                return _cellId;
            }
            set
            {
                // Null is rejected along with the empty string.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Text.ArgumentExceptionEmptyFieldNotAllowed);
                }

                // For example, a 20-character value is accepted and a 21-character value throws.
                if (value.Length > MaxLength)
                {
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, MaxLength));
                }

                // Notifying HasUnsavedData as well keeps the unsaved-changes check current.
                if (value != _cellId)
                {
                    _cellId = value;
                    RaisePropertyChanged("CellId");
                    RaisePropertyChanged("HasUnsavedData");
                }
            }
        }

        public string AnalogPcbId
        {
            get
            {
                return _analogPcbId;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Text.ArgumentExceptionEmptyFieldNotAllowed);
                }

                if (value.Length > MaxLength)
                {
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, MaxLength));
                }

                if (value != _analogPcbId)
                {
                    _analogPcbId = value;
                    RaisePropertyChanged("AnalogPcbId");
                    RaisePropertyChanged("HasUnsavedData");
                }
            }
        }

        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Text.ArgumentExceptionEmptyFieldNotAllowed);
                }

                if (value.Length > MaxLength)
                {
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, MaxLength));
                }

                if (value != _serialNumber)
                {
                    _serialNumber = value;
                    RaisePropertyChanged("SerialNumber");
                    RaisePropertyChanged("HasUnsavedData");
                }
            }
        }

        public IEnumerable<FileType> SupportedFileTypes { get; private set; }

        public FileType SelectedFileType
        {
            get
            {
                return _selectedFileType;
            }
            set
            {
                // Unlike the identifier setters, this raises both notifications even when the
                // value is unchanged.
                _selectedFileType = value;
                RaisePropertyChanged("SelectedFileType");
                RaisePropertyChanged("HasUnsavedData");
            }
        }

        /// <summary>
        /// A failed read of any identifier is ignored, and that field and its original stay empty.
        /// </summary>
        protected async override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Assigning the fields directly skips the setter checks and notifications, so a
                // device value may be empty or longer than MaxLength.
                _cellId = await _balance.GetCellIdAsync(cancellationToken);
                _originalCellId = _cellId;
            }
            catch (Exception)
            {
            }

            try
            {
                _analogPcbId = await _balance.GetAnalogPcbacId(cancellationToken);
                _originalAnalogPcbId = _analogPcbId;
            }
            catch (Exception)
            {
            }

            try
            {
                _serialNumber = await _balance.GetSerialNumberAsync(cancellationToken);
                _originalSerialNumber = _serialNumber;
            }
            catch (Exception)
            {
            }

            // Throws if no file types are supported; the first type is also the baseline for
            // HasUnsavedData.
            SelectedFileType = SupportedFileTypes.First();
            
            // The base activation runs last, after all identifiers and the file type are loaded.
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Sets the final state, then rethrows so the caller can react; FileNotFoundException means
        /// NoFileFound, any other failure means DownloadFailed.
        /// </summary>
        public async Task DownloadAsync()
        {
            try
            {
                // Setting this inside the try means an unknown file type reaches the general
                // catch, where it is logged and ends as DownloadFailed.
                State = FileDownloadState.Downloading;

                string fileKey;

                // For example, DeviceConfigurationFile downloads by the serial number, while
                // CellDataFile uses the cell id.
                switch (_selectedFileType)
                {
                    case FileType.CellDataFile:
                        fileKey = _cellId;
                        break;
                    case FileType.AnalogPcbDataFile:
                        fileKey = _analogPcbId;
                        break;
                    case FileType.DeviceConfigurationFile:
                        fileKey = _serialNumber;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // The key is the current, possibly edited, value and not the one read from the
                // device.
                await _fileDownloader.DownloadAsync(_selectedFileType, fileKey);

                State = FileDownloadState.DownloadCompleted;
            }
            catch (FileNotFoundException)
            {
                // Unlike other failures, a missing file is not logged.
                State = FileDownloadState.NoFileFound;

                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                State = FileDownloadState.DownloadFailed;

                throw;
            }
        }

        public void Finish()
        { 
            // Completes the activity whatever State holds, including after a failed download.
            RaiseCompleted();
        }


        /// <summary>
        /// True when any identifier differs from the device value or the file type differs from the
        /// first supported type.
        /// </summary>
        public override bool HasUnsavedData
        {
            get
            {
                // For example, if the device reported cell id "A1", editing it to "A2" makes this
                // true, and setting it back to "A1" makes it false again.
                return _cellId != _originalCellId ||
                       _analogPcbId != _originalAnalogPcbId ||
                       _serialNumber != _originalSerialNumber ||
                       SelectedFileType != SupportedFileTypes.First();
            }
        }

        /// <summary>
        /// A single static logger is shared by every instance of the activity.
        /// </summary>
        private static readonly ILogger Logger = new Logger();
    }
}
