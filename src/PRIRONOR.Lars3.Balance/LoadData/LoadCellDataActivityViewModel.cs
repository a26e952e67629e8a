/*
 * Connects LoadCellDataActivity to its view: it mirrors the activity's file name, cell ids and
 * content type and turns the activity's State into an instruction, a button label and the enabled
 * state of the Proceed command. Every State change runs ProceedFromProperty, which advances the
 * activity on its own through states that need no click and shows an OK dialog for a wrong id or a
 * wrong file type. A non-empty FileName reported by the activity makes it open and parse that
 * file.
 */
using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using PRIRONOR.Lars3.Logging;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.LoadData
{
    public class LoadCellDataActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly LoadCellDataActivity _activity;
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Backing field for CanSelectFile, which is refreshed each time CanProceed runs.
        /// </summary>
        private bool _canSelectFile;
        public InteractionRequest<IConfirmation> OkWrongIdConfirmationRequest { get; }
        public InteractionRequest<IConfirmation> OkWrongFileTypeConfirmationRequest { get; }
        public DelegateCommand OpenServiceManualCommand { get; }
        private readonly Logger _logger = new Logger();

        public LoadCellDataActivityViewModel(LoadCellDataActivity activity , IMediaManager mediaManager)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            if (mediaManager == null)
            {
                throw new ArgumentNullException(nameof(mediaManager));
            }

            _activity = activity;
            _mediaManager = mediaManager;             
            // ProceedCommand re-queries CanProceed whenever Instruction is announced, which the
            // State handler does on every transition.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed).ObservesProperty(() => Instruction);
            RegisterProperty<string>(_activity, nameof(activity.FileName));
            RegisterProperty<string>(_activity, nameof(activity.ActCellId));
            RegisterProperty<string>(_activity, nameof(activity.XmlCellId));
            RegisterProperty<string>(_activity, nameof(activity.ContentType));
            OkWrongIdConfirmationRequest = new InteractionRequest<IConfirmation>();
            OkWrongFileTypeConfirmationRequest = new InteractionRequest<IConfirmation>();
            _activity.PropertyChanged += _activity_PropertyChanged;
            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual) ;
        }

        /// <summary>
        /// State changes refresh the instruction and label and then drive the automatic steps; a
        /// non-empty FileName change opens the file in the activity.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LoadCellDataActivity.State))
            {
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ProceedLabel));
                ProceedFromProperty();
            }

            if (e.PropertyName == nameof(LoadCellDataActivity.FileName))
            {
                // Empty names, such as the one set after a wrong file type, do not reach OpenFile.
                if (!string.IsNullOrEmpty(FileName))
                {
                    _activity.OpenFile(FileName);
                }
            }
        }

        /// <summary>
        /// Starts visible; ProceedFromProperty hides it only while the balance is being readied or
        /// its mode switched.
        /// </summary>
        private bool _showInputGui = true;

        public bool ShowInputGui
        {
            get => _showInputGui;
            set
            {
                _showInputGui = value;
                RaisePropertyChanged(nameof(ShowInputGui));
            }
        }

        public string Name => _activity.Name;
        public string FileName
        {
            get => GetProperty<string>(nameof(FileName));
            set => SetProperty(nameof(FileName), value);
        }
        public string ActCellId
        {
            get => GetProperty<string>(nameof(ActCellId));
            set => SetProperty(nameof(ActCellId), value);
        }

        public string XmlCellId
        {
            get => GetProperty<string>(nameof(XmlCellId));
            set => SetProperty(nameof(XmlCellId), value);
        }

        public string ContentType
        {
            get => GetProperty<string>(nameof(ContentType));
            set => SetProperty(nameof(ContentType), value);
        }

        public DelegateCommand ProceedCommand { get; }

        /// <summary>
        /// Input is hidden while the balance is prepared or switched. Every state except the three
        /// that wait for the user goes straight to the activity's Proceed, and since that changes
        /// State again, this handler re-enters. Example: FileIsOpen with mismatching ids goes to
        /// AwaitingWrongIdConfirmation, the dialog is shown, and Proceed moves to
        /// AwaitingLoadFileConfirmation, where the loop stops until the user clicks.
        /// </summary>
        private void ProceedFromProperty()
        {
            if (_activity.State == LoadCellDataState.AwaitingApprovedModeSwitch ||
                _activity.State == LoadCellDataState.SwitchingMode ||
                _activity.State == LoadCellDataState.AwaitBalanceIsReady)
            {
                ShowInputGui = false;
            }
            else
            {
                ShowInputGui = true;
            }

            if (_activity.State != LoadCellDataState.AwaitingLoadFileConfirmation &&
                _activity.State != LoadCellDataState.ReadyToFinish &&
                _activity.State != LoadCellDataState.LoadedWithWarnings)
            {
                if (_activity.State == LoadCellDataState.AwaitingWrongIdConfirmation)
                {
                    // The dialog's result is not used; Proceed follows straight after it is
                    // raised.
                    DoWrongIdConfirmation();
                }

                if (_activity.State == LoadCellDataState.AwaitingWrongFileTypeConfirmation)
                {
                    // The file name is cleared before the dialog, and the following Proceed
                    // returns the activity to AwaitingFileName.
                    FileName = "";
                    DoWrongFileTypeConfirmation();
                }

                // Also reached for NotPossibleToContinue, so a failed workflow moves to Finished
                // and completes without a click; states with no case in the activity's Proceed
                // stay as they are.
                _activity.Proceed();
            }
        }

        private void Proceed()
        {
            _activity.Proceed();
            
        }

        /// <summary>
        /// Besides answering the command, this updates CanSelectFile: file selection stays
        /// available in every state not listed, such as AwaitingFileName or
        /// AwaitingLoadFileConfirmation, so the file can still be changed before the load is
        /// confirmed.
        /// </summary>
        private bool CanProceed()
        {
            CanSelectFile =    _activity.State != LoadCellDataState.AwaitingFinishLoadFile &&
                _activity.State != LoadCellDataState.ReadyToFinish &&
                _activity.State != LoadCellDataState.SwitchingMode &&
                _activity.State != LoadCellDataState.FileLoadedToDevice &&
                _activity.State != LoadCellDataState.AwaitingApprovedModeSwitch && 
                _activity.State != LoadCellDataState.LoadedWithWarnings &&
                _activity.State != LoadCellDataState.AwaitBalanceIsReady &&
                _activity.State != LoadCellDataState.None &&
                _activity.State != LoadCellDataState.Finished;

            // The button is enabled only in the three states that ProceedFromProperty leaves for
            // the user, so the click is what starts the load or finishes the workflow.
            return _activity.State == LoadCellDataState.AwaitingLoadFileConfirmation ||
                   _activity.State == LoadCellDataState.ReadyToFinish ||
                   _activity.State == LoadCellDataState.LoadedWithWarnings;
        }

        /// <summary>
        /// Picks the text shown for the current State; a state without a case throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case LoadCellDataState.None:
                        return new Instruction("");

                    case LoadCellDataState.AwaitBalanceIsReady:
                        return new Instruction(Text.PleaseWait);

                     case LoadCellDataState.AwaitingFileName:
                     case LoadCellDataState.FileIsOpen:
                    case LoadCellDataState.AwaitingWrongIdConfirmation :
                    case LoadCellDataState.AwaitingWrongFileTypeConfirmation:

                        return new Instruction(Text.BrowseToFolderAndSelectTheFile);

                    case LoadCellDataState.AwaitingLoadFileConfirmation:

                        return new Instruction(Text.ClickNextToLoadTheFile);

                    case LoadCellDataState.FileLoadedToDevice:
                    case LoadCellDataState.ReadyToFinish:

                        return new Instruction($"{Text.FileIsLoaded}\n{Text.AfterCellDataDownload}", Text.ClickFinishToCloseTheActivity, InstructionCharacter.Checked);

                    case LoadCellDataState.AwaitingFinishLoadFile:

                        return new Instruction(Text.PleaseWait);

                    case LoadCellDataState.SwitchingMode:

                        return new Instruction(Text.SwitchingToServiceModeInstruction, Text.PleaseWait);

                    case LoadCellDataState.NotPossibleToContinue:

                        return new Instruction(Text.SwitchingToServiceModeNotPossible, Text.ClickFinishToCloseTheActivity);

                    case LoadCellDataState.AwaitingApprovedModeSwitch:

                        return new Instruction(Text.AwaitingModeSwitchInstruction);

                    case LoadCellDataState.LoadedWithWarnings:

                        // The error count fills the format placeholder, so an ErrorCounter of 3
                        // appears as 3 in the warning text.
                        return new Instruction($"{string.Format(Text.TheCellParametersHaveBeenSavedWithWarnings, _activity.ErrorCounter)}", Text.AfterCellDataDownload, InstructionCharacter.Attention);

                    case LoadCellDataState.Finished:

                        return new Instruction(Text.ReportExportedInstruction);

                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }
        /// <summary>
        /// Shows Next while the file is chosen, checked or loaded and Finish once a result state is
        /// reached; an unknown state throws.
        /// </summary>
        public string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case LoadCellDataState.AwaitingFileName:
                    case LoadCellDataState.FileIsOpen:
                    case LoadCellDataState.AwaitingWrongIdConfirmation:
                    case LoadCellDataState.AwaitingWrongFileTypeConfirmation:                    
                    case LoadCellDataState.AwaitingLoadFileConfirmation:
                    case LoadCellDataState.AwaitingFinishLoadFile:
                    case LoadCellDataState.SwitchingMode:
                    case LoadCellDataState.AwaitingApprovedModeSwitch:
                    case LoadCellDataState.AwaitBalanceIsReady:
                    case LoadCellDataState.None:

                        return PRIRONOR.Lars3.Properties.Text.Next;

                    case LoadCellDataState.ReadyToFinish:

                        return PRIRONOR.Lars3.Properties.Text.Finish;

                    case LoadCellDataState.FileLoadedToDevice:
                    case LoadCellDataState.NotPossibleToContinue:
                    case LoadCellDataState.LoadedWithWarnings:
                    case LoadCellDataState.Finished:
                        
                        return PRIRONOR.Lars3.Properties.Text.Finish;

                    default:

                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Dialog failures are logged and swallowed, so ProceedFromProperty still advances the
        /// activity after the dialog.
        /// </summary>
        private void DoWrongIdConfirmation()
        {
            try
            {
                OkWrongIdConfirmationRequest.Raise(new OkDialog { Title = Properties.Text.LoadCellData, Content = Properties.Text.IdDoesNotMatchForDownloadData }, r => { });
                
            }
            catch (Exception e)
            {
                _logger.Error(e);                
            }
        }

        private void DoWrongFileTypeConfirmation()
        {
            try
            {
                OkWrongFileTypeConfirmationRequest.Raise(new OkDialog
                    {Title = Text.LoadCellData, Content = Text.TheSelectedFileDoesNotMatch}, r => { });

            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        public bool CanSelectFile
        {
            get => _canSelectFile;
            set
            {
                _canSelectFile = value;
                RaisePropertyChanged(nameof(CanSelectFile));
            }
        }

        /// <summary>
        /// Opens the service manual through the media manager by its fixed document key.
        /// </summary>
        private void OpenServiceManual()
        {
            _mediaManager.OpenDocument("MarcoPoloSvcManualDocumentNumber");
        }

        /// <summary>
        /// Queried from the media manager on every read; no change notification is raised for it
        /// here.
        /// </summary>
        public bool HasOpenServiceManual
        {
            get { return _mediaManager.IsDocumentAvailable("MarcoPoloSvcManualDocumentNumber"); }
        }
    }
}
