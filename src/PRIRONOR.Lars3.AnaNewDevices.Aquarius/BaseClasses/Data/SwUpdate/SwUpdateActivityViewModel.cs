/*
 * Binds the software update activity to the view. It maps the activity's State to an instruction,
 * a proceed button label, command availability and file selection, and passes clicks back to the
 * activity as Proceed calls. Each State change raises change notifications for Instruction and
 * ProceedLabel and then calls ProceedFromProperty, which itself calls Proceed for states that need
 * no user input, so states such as FileIsOpen advance without a click. A FileName change opens the
 * file, a wrong file type brings up a notify-only dialog, and the service manual opens through the
 * media manager.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.SwUpdate
{
    [ExcludeFromCodeCoverage]
    public class SwUpdateActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly Logger _logger = new Logger();

        #region variables
        private SwUpdateActivity _activity;
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Starts true and is set true again on every State change; nothing in this class sets it
        /// false.
        /// </summary>
        private bool _showInputGui = true;
        /// <summary>
        /// Updated only as a side effect of CanProceed, so it changes whenever the command's
        /// availability is re-evaluated.
        /// </summary>
        private bool _canSelectFile;
        #endregion

        public InteractionRequest<IConfirmation> OkWrongIdConfirmationRequest { get; }

        public InteractionRequest<IConfirmation> OkWrongFileTypeConfirmationRequest { get; }

        #region Constructor

        public SwUpdateActivityViewModel(SwUpdateActivity activity, IMediaManager mediaManager )
        {
            if(activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            if(mediaManager == null)
            {
                throw new ArgumentNullException(nameof(mediaManager));
            }

            _activity = activity;
            _mediaManager = mediaManager;
            // ObservesProperty re-evaluates CanProceed whenever this view model raises a change
            // for Instruction, which happens on every activity State change.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed).ObservesProperty(() => Instruction);
            RegisterProperty<string>(_activity, "FileName");

            OkWrongIdConfirmationRequest = new InteractionRequest<IConfirmation>();
            OkWrongFileTypeConfirmationRequest = new InteractionRequest<IConfirmation>();
            // The handler uses OkWrongFileTypeConfirmationRequest, which has already been created
            // above when this subscription is made.
            _activity.PropertyChanged += _activity_PropertyChanged;
            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);
        }

        #endregion

        #region Protected methods

        protected virtual void Proceed()
        {
            _activity.Proceed();
        }

        #endregion

        #region PropertyChanged
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // For example, OpenFile sets FileIsOpen: Instruction and ProceedLabel are raised,
            // ProceedFromProperty calls Proceed, and the activity moves to
            // AwaitingLoadFileConfirmation; this handler then runs again and stops there to wait
            // for a click.
            if(e.PropertyName == "State")
            {
                RaisePropertyChanged("Instruction");
                RaisePropertyChanged("ProceedLabel");
                ProceedFromProperty();
            }

            if(e.PropertyName == "FileName")
            {
                // An empty name is ignored here, so clearing FileName never calls OpenFile, which
                // would throw on it.
                if(!string.IsNullOrEmpty(FileName))
                    _activity.OpenFile(FileName);
            }
        }

        #endregion

        #region Public properties
        public bool ShowInputGui
        {
            get { return _showInputGui; }
            set
            {
                _showInputGui = value;
                RaisePropertyChanged("ShowInputGui");
            }
        }

        public string Name { get { return _activity.Name; } }

        public string FileName
        {
            get { return GetProperty<string>("FileName"); }
            set { SetProperty("FileName", value); }
        }

        public string ContentType
        {
            get { return GetProperty<string>("ContentType"); }
            set { SetProperty("ContentType", value); }
        }

        public DelegateCommand ProceedCommand { get; }

        private void ProceedFromProperty()
        {
            ShowInputGui = true;
            switch(_activity.State)
            {
                // These states wait for a click or for the core to reconnect; calling Proceed here
                // would advance them without the user, for instance by starting the update from
                // AwaitingLoadFileConfirmation.
                case LoadSoftwareState.AwaitingLoadFileConfirmation:
                case LoadSoftwareState.ReadyToFinish:
                case LoadSoftwareState.LoadedWithWarnings:
                case LoadSoftwareState.AwaitingFinishLoadFile:
                    break;
                // The name is cleared and the notification raised before Proceed moves the
                // activity back to AwaitingFileName.
                case LoadSoftwareState.AwaitingWrongFileTypeConfirmation:
                    FileName = "";
                    DoWrongFileTypeConfirmation();
                    _activity.Proceed();
                    break;
                // Every other state goes straight to Proceed; FileIsOpen and FileLoadedToDevice
                // advance, while AwaitingFileName and None have no case in the activity and stay
                // as they are.
                default:
                    _activity.Proceed();
                    break;
            }
        }

        private bool CanProceed()
        {
            // Side effect: CanSelectFile is true in every state not listed here, such as
            // AwaitingFileName or AwaitingLoadFileConfirmation, so the file can be changed until
            // the update starts.
            CanSelectFile = _activity.State != LoadSoftwareState.AwaitingFinishLoadFile &&
                            _activity.State != LoadSoftwareState.ReadyToFinish &&
                            _activity.State != LoadSoftwareState.FileLoadedToDevice &&
                            _activity.State != LoadSoftwareState.LoadedWithWarnings &&
                            _activity.State != LoadSoftwareState.None && _activity.State != LoadSoftwareState.Finished;

            // The button is enabled only in the states where the activity's Proceed waits on the
            // user: confirming the load or finishing.
            switch(_activity.State)
            {
                case LoadSoftwareState.ReadyToFinish:
                case LoadSoftwareState.AwaitingLoadFileConfirmation:
                case LoadSoftwareState.LoadedWithWarnings:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A new Instruction is built on each read. AwaitingFinishLoadFile carries a warning
        /// character, and ReadyToFinish, FileLoadedToDevice and LoadedWithWarnings share one
        /// two-line finished message.
        /// </summary>
        public Instruction Instruction
        {
            get
            {
                switch(_activity.State)
                {
                    case LoadSoftwareState.None:
                        return new Instruction("");
                    case LoadSoftwareState.AwaitingFileName:
                    case LoadSoftwareState.FileIsOpen:
                    case LoadSoftwareState.AwaitingWrongFileTypeConfirmation:
                        return new Instruction(CommonBaseClasses.Properties.CommonBaseClassesText.BrowseAndSelectTheSoftwareFile);
                    case LoadSoftwareState.AwaitingLoadFileConfirmation:
                        return new Instruction(Balance.Properties.Text.ClickNextToLoadTheFile);
                    case LoadSoftwareState.ReadyToFinish:
                    case LoadSoftwareState.FileLoadedToDevice:
                    case LoadSoftwareState.LoadedWithWarnings:
                        return new Instruction(AquariusText.UpdateFinished + "\n" + AquariusText.PleaseCheckTheSoftwareVersionOnTheDevice, Balance.Properties.Text.ClickFinishToCloseTheActivity);
                    case LoadSoftwareState.AwaitingFinishLoadFile:
                        return new Instruction(AquariusText.SeeTheUpdateStatusOnTheDeviceDisplay, AquariusText.DoNotCloseThisTaskUntilTheUpdateHasFinished, InstructionCharacter.Warning);
                    case LoadSoftwareState.Finished:
                        return new Instruction(Balance.Properties.Text.ReportExportedInstruction);
                    default:
                        // Any state not listed throws; new states
                        // need an entry here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Shows Next before and during the transfer and Finish from ReadyToFinish on. A state
        /// without an entry, such as AwaitingWrongFileTypeConfirmation, throws
        /// ArgumentOutOfRangeException when read.
        /// </summary>
        public string ProceedLabel
        {
            get
            {
                switch(_activity.State)
                {
                    case LoadSoftwareState.AwaitingFileName:
                    case LoadSoftwareState.FileIsOpen:
                    case LoadSoftwareState.AwaitingLoadFileConfirmation:
                    case LoadSoftwareState.AwaitingFinishLoadFile:
                    case LoadSoftwareState.None:
                        return Text.Next;
                    case LoadSoftwareState.ReadyToFinish:
                        return Text.Finish;
                    case LoadSoftwareState.FileLoadedToDevice:
                    case LoadSoftwareState.LoadedWithWarnings:
                    case LoadSoftwareState.Finished:
                        return Text.Finish;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void DoWrongFileTypeConfirmation()
        {
            try
            {
                // Notify mode only informs and the callback does nothing. An exception while
                // raising the dialog is logged, so ProceedFromProperty still goes on to reset the
                // activity to AwaitingFileName.
                OkWrongFileTypeConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.Notify)
                {
                    Title = Balance.Properties.Text.LoadCellData,
                    Content = Balance.Properties.Text.TheSelectedFileDoesNotMatch
                }
                , r => { });
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        public bool CanSelectFile
        {
            get { return _canSelectFile; }
            set
            {
                _canSelectFile = value;
                RaisePropertyChanged("CanSelectFile");
            }
        }
        #endregion
        /// <summary>
        /// Uses the same document key whose availability HasOpenServiceManual checks.
        /// </summary>
        private void OpenServiceManual()
        {
            _mediaManager.OpenDocument("MarcoPoloSvcManualDocumentNumber");
        }

        public bool HasOpenServiceManual
        {
            // The media manager is asked on every read, and no change notification is raised for
            // this property in this class.
            get { return _mediaManager.IsDocumentAvailable("MarcoPoloSvcManualDocumentNumber"); }
        }

        public DelegateCommand OpenServiceManualCommand { get; }

    }
}
