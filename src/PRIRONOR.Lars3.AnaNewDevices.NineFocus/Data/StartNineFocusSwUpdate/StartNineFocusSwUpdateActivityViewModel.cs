/*
 * Drives the screen for loading a software file to the NineFocus device and follows the activity's
 * LoadSoftwareState. Each State change raises Instruction and ProceedLabel, and the activity may
 * then be advanced without any click; the Proceed command is enabled only in the three states that
 * wait for the user. A non-empty FileName, reported through the activity's FileName change, is
 * passed to the activity's OpenFile. In the wrong file type state the file name is cleared and an
 * OK dialog is shown before the activity advances. The service manual command opens a document
 * through the media manager.
 */
using System;
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StartNineFocusSwUpdate
{
    public class StartNineFocusSwUpdateActivityViewModel : ValidatableObservableObject, IViewModel
    {
        #region Private fields

        /// <summary>
        /// The activity owns the state machine; the properties and commands here read its State.
        /// </summary>
        private StartNineFocusSwUpdateActivity _activity;
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Backing value for CanSelectFile, updated only as a side effect of CanProceed.
        /// </summary>
        private bool _canSelectFile;
        private readonly Logger _logger = new Logger();
        /// <summary>
        /// Starts true; ProceedFromProperty sets it true again on each State change, and no code in
        /// this class sets it to false.
        /// </summary>
        private bool _showInputGui = true;
        #endregion

        #region Constructors

        /// <summary>
        /// Base constructor for StartNineFocusSwUpdateActivityViewModel.
        /// </summary>
        /// <param name="activity">The G5 update activity.</param>
        /// <param name="mediaManager">The IMediaManager.</param>
        public StartNineFocusSwUpdateActivityViewModel(StartNineFocusSwUpdateActivity activity, IMediaManager mediaManager)
        {
            // Both dependencies are required, so a null argument fails here rather than when the
            // first event or command runs.
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            if (mediaManager == null)
            {
                throw new ArgumentNullException("mediaManager");
            }

            _activity = activity;
            _mediaManager = mediaManager;

            // Because the command observes Instruction, the Instruction notification raised on
            // each State change also makes it recheck CanProceed.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed).ObservesProperty(() => Instruction);

            RegisterProperty<string>(_activity, "FileName");

            OkWrongIdConfirmationRequest = new InteractionRequest<IConfirmation>();
            OkWrongFileTypeConfirmationRequest = new InteractionRequest<IConfirmation>();

            _activity.PropertyChanged += _activity_PropertyChanged;

            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);
        }

        #endregion
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Order matters: the notifications go out first, so the screen shows the new state
            // before ProceedFromProperty may move the activity on and cause another State change.
            if (e.PropertyName == "State")
            {
                RaisePropertyChanged("Instruction");
                RaisePropertyChanged("ProceedLabel");
                ProceedFromProperty();
            }
            // Only a non-empty name is passed to OpenFile; a null or empty FileName is ignored.
            if (e.PropertyName == "FileName" && !string.IsNullOrEmpty(FileName))
            {
                _activity.OpenFile(FileName);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the user interface for selecting
        /// input will be shown.
        /// </summary>
        public bool ShowInputGui
        {
            get
            {
                return _showInputGui;
            }

            set
            {
                _showInputGui = value;
                RaisePropertyChanged("ShowInputGui");
            }
        }

        #region Public properties

        /// <summary>
        /// Gets the localized name for this Activity
        /// </summary>
        public string Name
        {
            get { return _activity.Name; }
        }

        public InteractionRequest<IConfirmation> OkWrongIdConfirmationRequest { get; private set; }

        public InteractionRequest<IConfirmation> OkWrongFileTypeConfirmationRequest { get; private set; }

        /// <summary>
        /// Gets or sets the name of the file to upload
        /// </summary>
        public string FileName
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets the content type of the file
        /// </summary>
        public string ContentType
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets the <see cref="DelegateCommand"/> for proceed action.
        /// </summary>
        public DelegateCommand ProceedCommand { get; private set; }

        #endregion

        private void ProceedFromProperty()
        {
            ShowInputGui = true;
            // The four excluded states wait for the user's click through ProceedCommand; any other
            // state, None and FileLoadedToDevice included, is advanced at once. For example,
            // entering FileIsOpen calls Proceed immediately, while entering
            // AwaitingLoadFileConfirmation waits for Next.
            if (_activity.State != LoadSoftwareState.AwaitingLoadFileConfirmation
                && _activity.State != LoadSoftwareState.ReadyToFinish
                && _activity.State != LoadSoftwareState.LoadedWithWarnings
                && _activity.State != LoadSoftwareState.AwaitingFinishLoadFile)
            {
                // The name is cleared and the dialog raised before the activity is advanced.
                if (_activity.State == LoadSoftwareState.AwaitingWrongFileTypeConfirmation)
                {
                    FileName = "";
                    DoWrongFileTypeConfirmation();
                }
                _activity.Proceed();
            }
        }

        protected virtual void Proceed()
        {
            _activity.Proceed();
        }

        private bool CanProceed()
        {
            // Computed here as a side effect, so CanSelectFile only refreshes when the command
            // re-evaluates. It stays true in AwaitingFileName, FileIsOpen,
            // AwaitingWrongFileTypeConfirmation and AwaitingLoadFileConfirmation, and is false in
            // the six states listed.
            CanSelectFile = _activity.State != LoadSoftwareState.AwaitingFinishLoadFile &&
                            _activity.State != LoadSoftwareState.ReadyToFinish &&
                            _activity.State != LoadSoftwareState.FileLoadedToDevice &&
                            _activity.State != LoadSoftwareState.LoadedWithWarnings &&
                            _activity.State != LoadSoftwareState.None && _activity.State != LoadSoftwareState.Finished;

            // These are the states that ProceedFromProperty leaves for the user, minus
            // AwaitingFinishLoadFile, where the button stays disabled until the activity leaves
            // that state.
            return _activity.State == LoadSoftwareState.AwaitingLoadFileConfirmation ||
                    _activity.State == LoadSoftwareState.ReadyToFinish || _activity.State == LoadSoftwareState.LoadedWithWarnings;
        }

        public Instruction Instruction
        {
            get
            {
                // Each state maps to a main text and, for the later states, a second hint; a state
                // not listed throws ArgumentOutOfRangeException, so a new state must be added here
                // and in ProceedLabel.
                switch (_activity.State)
                {
                    case LoadSoftwareState.None:
                        return new Instruction(string.Empty);
                    case LoadSoftwareState.AwaitingFileName:
                    case LoadSoftwareState.FileIsOpen:
                    case LoadSoftwareState.AwaitingWrongFileTypeConfirmation:
                        return new Instruction(CommonBaseClassesText.BrowseAndSelectTheSoftwareFile);
                    case LoadSoftwareState.AwaitingLoadFileConfirmation:
                        return new Instruction(Text.ClickNextToLoadTheFile);
                    case LoadSoftwareState.ReadyToFinish:
                    case LoadSoftwareState.FileLoadedToDevice:
                    case LoadSoftwareState.LoadedWithWarnings:
                        // The two lines of the update message are joined with a newline into one
                        // main text.
                        return new Instruction(NineFocusText.UpdateFinished + "\n" + NineFocusText.PleaseCheckTheSwVersion, Text.ClickFinishToCloseTheActivity);
                    case LoadSoftwareState.AwaitingFinishLoadFile:
                        return new Instruction(NineFocusText.SeeTheUpdateStatusOnTheDeviceDisplay, NineFocusText.DoNotCloseThisTaskUntilTheUpdateHasFinished);
                    case LoadSoftwareState.Finished:
                        return new Instruction(Text.ReportExportedInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string ProceedLabel
        {
            get
            {
                // Every state before the finish shows Next, None included; ReadyToFinish and the
                // completed states show Finish.
                switch (_activity.State)
                {
                    case LoadSoftwareState.AwaitingFileName:
                    case LoadSoftwareState.FileIsOpen:
                    case LoadSoftwareState.AwaitingLoadFileConfirmation:
                    case LoadSoftwareState.AwaitingFinishLoadFile:
                    case LoadSoftwareState.AwaitingWrongFileTypeConfirmation:
                    case LoadSoftwareState.None:
                        return Lars3.Properties.Text.Next;
                    case LoadSoftwareState.ReadyToFinish:
                        return Lars3.Properties.Text.Finish;
                    case LoadSoftwareState.FileLoadedToDevice:
                    case LoadSoftwareState.LoadedWithWarnings:
                    case LoadSoftwareState.Finished:
                        return Lars3.Properties.Text.Finish;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void DoWrongFileTypeConfirmation()
        {
            try
            {
                // The callback is empty, so the dialog's answer has no effect on the flow.
                OkWrongFileTypeConfirmationRequest.Raise(
                     new OkDialog
                     {
                         Title = Text.LoadCellData,
                         Content = Text.TheSelectedFileDoesNotMatch
                     },
                     r =>
                     {
                     });
            }
            catch (Exception e)
            {
                // Dialog errors are logged and swallowed, so the state handling goes on to
                // Proceed.
                this._logger.Error(e);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the file to load can be select from the PC (true) or not (false)
        /// </summary>
        public bool CanSelectFile
        {
            get
            {
                return _canSelectFile;
            }

            set
            {
                _canSelectFile = value;
                RaisePropertyChanged("CanSelectFile");
            }
        }

        private void OpenServiceManual()
        {
            // The same document key is used here and in HasOpenServiceManual, so the command and
            // its availability check stay in step.
            this._mediaManager.OpenDocument("MarcoPoloSvcManualDocumentNumber");
        }

        public bool HasOpenServiceManual
        {
            // Checked on each access; the result is not cached.
            get { return _mediaManager.IsDocumentAvailable("MarcoPoloSvcManualDocumentNumber"); }
        }

        public DelegateCommand OpenServiceManualCommand { get; private set; }
    }
}
