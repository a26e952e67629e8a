/*
 * Exposes a FileDownloadActivity to the UI through three text fields, a file type choice and a
 * Proceed command whose meaning depends on the activity's State. The fields CellId, AnalogPcbId
 * and SerialNumber are registered with the validating base class against the activity, and only
 * the one that matches the selected file type is shown and checked. Changes to the activity's
 * State and changes to validation errors both re-evaluate the command. State changes also refresh
 * the properties derived from it. Proceed starts a download, finishes the activity or does
 * nothing, depending on the State. A second command opens a service manual through the media
 * manager.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Instruction = PRIRONOR.Lars3.Style.Controls.Instruction;
using System.ComponentModel;

namespace PRIRONOR.Lars3.Balance.FileDownload
{
    public class FileDownloadActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly FileDownloadActivity _activity;

        private readonly IMediaManager _mediaManager;

        public FileDownloadActivityViewModel(FileDownloadActivity activity, IMediaManager mediaManager)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            // CanProceed is only re-queried when RaiseCanExecuteChanged is called, so every input
            // it reads (State, SelectedFileType, validation errors) must call it on change.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);

            // The registration names must match the strings used in GetProperty, SetProperty and
            // GetErrors below, or validation and the command gate will look at a different key.
            RegisterProperty<string>(_activity, "CellId");
            RegisterProperty<string>(_activity, "AnalogPcbId");
            RegisterProperty<string>(_activity, "SerialNumber");

            // The activity changes State on its own during a download, so the view model has to
            // listen rather than poll.
            _activity.PropertyChanged += _activity_PropertyChanged;
            ErrorsChanged += FileDownloadActivityViewModel_ErrorsChanged;
        }

        /// <summary>
        /// Validation errors decide whether Proceed is enabled, so any change to them re-evaluates
        /// the command.
        /// </summary>
        private void FileDownloadActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }

        public string CellId
        {
            get { return GetProperty<string>("CellId"); }
            set { SetProperty("CellId", value); }
        }

        public string AnalogPcbId
        {
            get { return GetProperty<string>("AnalogPcbId"); }
            set { SetProperty("AnalogPcbId", value); }
        }

        public string SerialNumber
        {
            get { return GetProperty<string>("SerialNumber"); }
            set { SetProperty("SerialNumber", value); }
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only State matters here: CanEdit, Instruction and ProceedLabel are all computed from
            // it and have no stored value to update.
            if (e.PropertyName == "State")
            {
                ProceedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("CanEdit");
                RaisePropertyChanged("Instruction");
                RaisePropertyChanged("ProceedLabel");
            }
        }

        /// <summary>
        /// Exactly one of the three Show flags is true for each of the three file types, so only
        /// the relevant input field is visible.
        /// </summary>
        public bool ShowCellId
        {
            get { return SelectedFileType == FileType.CellDataFile; }
        }

        public bool ShowAnalogPcbId
        {
            get { return SelectedFileType == FileType.AnalogPcbDataFile; }
        }

        public bool ShowSerialNumber
        {
            get { return SelectedFileType == FileType.DeviceConfigurationFile; }
        }

        public string Name
        {
            get { return _activity.Name; }
        }

        public FileType SelectedFileType
        {
            get
            {
                return _activity.SelectedFileType;
            }
            // The value is stored on the activity first, so the raised notifications and
            // CanProceed read the new type.
            set
            {
                _activity.SelectedFileType = value;
                ProceedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("SelectedFileType");
                RaisePropertyChanged("ShowCellId");
                RaisePropertyChanged("ShowAnalogPcbId");
                RaisePropertyChanged("ShowSerialNumber");
            }
        }

        public IEnumerable<FileType> SupportedFileTypes
        {
            get { return _activity.SupportedFileTypes; }
        }

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand OpenServiceManualCommand { get; }

        public string ProceedLabel
        {
            get
            {
                // Finish comes from the shared Lars3 resource class, while Download comes from
                // this assembly's Text resources.
                if (_activity.State == FileDownloadState.DownloadCompleted)
                {
                    return PRIRONOR.Lars3.Properties.Text.Finish;
                }

                return Text.Download;
            }
        }

        public Instruction Instruction
        {
            get
            {
                // Failure and no-file states get a warning marker and completion gets an OK
                // marker; a State outside the five handled values throws.
                switch (_activity.State)
                {
                    case FileDownloadState.SelectFile:
                        return new Instruction(Text.SelectFileTypeInstruction);
                    case FileDownloadState.Downloading:
                        return new Instruction(Text.DownloadingDataInstruction);
                    case FileDownloadState.DownloadFailed:
                        return new Instruction(Text.DownloadFailedInstruction, InstructionCharacter.Warning);
                    case FileDownloadState.DownloadCompleted:
                        return new Instruction(Text.DownloadCompletedInstruction, InstructionCharacter.OK);
                    case FileDownloadState.NoFileFound:
                        return new Instruction(Text.NoFileFoundInstruction, InstructionCharacter.Warning);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Editing is allowed in exactly the states where Proceed starts a new download, so input
        /// is locked while Downloading and after completion.
        /// </summary>
        public bool CanEdit
        {
            get { return _activity.State == FileDownloadState.SelectFile || _activity.State == FileDownloadState.DownloadFailed || _activity.State == FileDownloadState.NoFileFound; }
        }

        /// <summary>
        /// An async void command handler has no caller that can observe its exceptions, so any
        /// failure from DownloadAsync or Finish is caught and logged here instead.
        /// </summary>
        private async void Proceed()
        {
            try
            {
                switch (_activity.State)
                {
                    case FileDownloadState.SelectFile:
                    case FileDownloadState.DownloadFailed:
                    case FileDownloadState.NoFileFound:
                        await _activity.DownloadAsync();
                        return;

                    case FileDownloadState.DownloadCompleted:
                        _activity.Finish();
                        break;

                    case FileDownloadState.Downloading:
                        return;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Completed is always allowed. The three retryable states need the visible field to have
        /// no errors, where GetErrors returning null means none. Downloading, or any other file
        /// type, falls through to false.
        /// </summary>
        private bool CanProceed()
        {
            switch (_activity.State)
            {
                case FileDownloadState.DownloadCompleted:
                    return true;

                case FileDownloadState.SelectFile:
                case FileDownloadState.DownloadFailed:
                case FileDownloadState.NoFileFound:
                    switch (SelectedFileType)
                    {
                        case FileType.CellDataFile:
                            // Only the field for the selected type is checked. With CellDataFile
                            // selected, for example, errors on SerialNumber do not block the
                            // download.
                            return GetErrors("CellId") == null;

                        case FileType.AnalogPcbDataFile:
                            return GetErrors("AnalogPcbId") == null;

                        case FileType.DeviceConfigurationFile:
                            return GetErrors("SerialNumber") == null;
                    }
                    break;
            }
            
            return false;
        }

        private void OpenServiceManual()
        {
            // The same document key is passed to IsDocumentAvailable below, so the two strings
            // must stay identical.
            _mediaManager.OpenDocument("MarcoPoloSvcManualDocumentNumber");
        }

        /// <summary>
        /// The value is re-read from the media manager on each get, and nothing here raises a
        /// change notification for it.
        /// </summary>
        public bool HasOpenServiceManual
        {
            get
            {
                return _mediaManager.IsDocumentAvailable("MarcoPoloSvcManualDocumentNumber");
            }
        }

        private static readonly ILogger Logger = new Logger();
    }
}
