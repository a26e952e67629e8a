/*
 * Drives the view of a StartG5SwUpdateActivity, a software-file load whose progress is a
 * LoadSoftwareState held by the activity. The file name is registered against the activity, and
 * when the activity reports a non-empty FileName the view model asks it to open that file. Each
 * State change refreshes the instruction and button label, then runs ProceedFromProperty, which
 * advances the activity by itself in every state except those that wait for the user or for the
 * load to end. The user's Proceed press is enabled only in the waiting states, and evaluating it
 * also updates CanSelectFile.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Data.StartG5SwUpdate
{
	using System;
	using System.ComponentModel;
	using System.Linq.Expressions;
	using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
	using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
	using PRIRONOR.Lars3.Balance.Properties;
	using PRIRONOR.Lars3.Logging;
	using PRIRONOR.Lars3.Style.Controls;
	using Prism.Commands;
	using Prism.Interactivity.InteractionRequest;
	using Properties = PRIRONOR.Lars3.Properties;

	/// <summary>
	/// Model for Start G5 Sw Update activity.
	/// </summary>
	public class StartG5SwUpdateActivityViewModel : ValidatableObservableObject, IViewModel
	{
		#region Fields

		private StartG5SwUpdateActivity _activity;
		private readonly IMediaManager _mediaManager;
		private readonly Logger _logger = new Logger();
		/// <summary>
		/// Starts true and is set back to true on every State change.
		/// </summary>
		private bool _showInputGui = true;
		/// <summary>
		/// Written only as a side effect of CanProceed, so it follows State only as often as the
		/// command's CanExecute is evaluated.
		/// </summary>
		private bool _canSelectFile;
		#endregion


		#region Properties
		/// <summary>
		/// Notifies if the incorrect serial number was entered and gets answer from service if they want to update anyway
		/// </summary>
		public InteractionRequest<IConfirmation> OkWrongIdConfirmationRequest { get; }

		/// <summary>
		/// Notifies if the incorrect file type was selected and gets answer from service if they want to update anyway
		/// </summary>
		public InteractionRequest<IConfirmation> OkWrongFileTypeConfirmationRequest { get; }

		/// <summary>
		/// Open service manual command
		/// </summary>
		public DelegateCommand OpenServiceManualCommand { get; } 
		#endregion


		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="StartG5SwUpdateActivityViewModel"/> class.
		/// </summary>
		/// <param name="activity">The activity.</param>
		/// <param name="mediaManager">Media manager.</param>
		/// <exception cref="ArgumentNullException"><paramref name="activity"/> is <c>null</c>.</exception>
		public StartG5SwUpdateActivityViewModel(StartG5SwUpdateActivity activity, IMediaManager mediaManager)
		{
			// Argument validation
			if (activity == null) { throw new ArgumentNullException(nameof(activity)); }
			if (mediaManager == null) { throw new ArgumentNullException(nameof(mediaManager)); }

			_activity = activity;
			_mediaManager = mediaManager;
			// ObservesProperty re-queries CanProceed whenever Instruction is raised, and
			// Instruction is raised on each State change, so the command's enabled state follows
			// the activity.
			this.ProceedCommand = new DelegateCommand(
                Proceed,
                this.CanProceed).ObservesProperty<Instruction>(() => this.Instruction);

			// Register file name property
			this.RegisterProperty<string>(_activity, nameof(StartG5SwUpdateActivity.FileName));

			//Define on interaction okcancel to update anyway on wrong id reading
			OkWrongIdConfirmationRequest = new InteractionRequest<IConfirmation>();
			OkWrongFileTypeConfirmationRequest = new InteractionRequest<IConfirmation>();

			// Subscribe to activity property changes
			this._activity.PropertyChanged += _activity_PropertyChanged;
			OpenServiceManualCommand = new DelegateCommand(this.OpenServiceManual);
		}

		private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			
			// Refresh first, then let ProceedFromProperty advance the activity; if that Proceed
			// changes State synchronously, this handler is re-entered for the new state before
			// returning.
			if (e.PropertyName == nameof(StartG5SwUpdateActivity.State))
			{
				this.RaisePropertyChanged(nameof(this.Instruction));
				this.RaisePropertyChanged(nameof(this.ProceedLabel));
				ProceedFromProperty();
			}

			if (e.PropertyName == nameof(StartG5SwUpdateActivity.FileName))
			{
				// A null or empty name is never passed to OpenFile, so clearing FileName does not
				// open anything.
				if (!string.IsNullOrEmpty(this.FileName))
				{
					this._activity.OpenFile(this.FileName);
				}
			}
		}

		/// <summary>
		/// Flag if input GUI is visible
		/// </summary>
		public bool ShowInputGui
		{
			get { return _showInputGui; }
			set
			{
				_showInputGui = value;
				this.RaisePropertyChanged(nameof(this.ShowInputGui));
			}
		}
		#endregion Constructors


		#region IViewModel members
		/// <summary>
		/// Gets the name.
		/// </summary>
		public string Name
		{
			get { return _activity.Name; }
		}

		/// <summary>
		/// Property for the file name
		/// </summary>
		public string FileName
		{
			get { return this.GetProperty<string>(nameof(this.FileName)); }
			set { this.SetProperty(nameof(this.FileName), value); }
		}

		/// <summary>
		/// Property for the content type
		/// </summary>
		public string ContentType
		{
			get { return this.GetProperty<string>(nameof(this.ContentType)); }
			set { this.SetProperty(nameof(this.ContentType), value); }
		}
		/// <summary>
		/// Proceed the activity
		/// </summary>
		public DelegateCommand ProceedCommand { get; }

	    /// <summary>
	    /// Runs on every State change. Trace: State becomes FileIsOpen, which is not excluded, so
	    /// the activity is proceeded at once; State becomes AwaitingLoadFileConfirmation, which is
	    /// excluded, so it waits for the user's Next press that CanProceed enables.
	    /// </summary>
	    private void ProceedFromProperty()
	    {
            this.ShowInputGui = true;

	        // Three of these four are the states where CanProceed enables the button;
	        // AwaitingFinishLoadFile, whose instruction points the user to the device display, is
	        // advanced by neither path here.
	        if (_activity.State != LoadSoftwareState.AwaitingLoadFileConfirmation &&
	            _activity.State != LoadSoftwareState.ReadyToFinish &&
	            _activity.State != LoadSoftwareState.LoadedWithWarnings &&
	            _activity.State != LoadSoftwareState.AwaitingFinishLoadFile)
	        {
	            // A wrong file type clears the name and shows an OK-only dialog, then falls
	            // through to proceed the activity like any other non-waiting state.
	            if (_activity.State == LoadSoftwareState.AwaitingWrongFileTypeConfirmation)
	            {
	                this.FileName = "";
	                DoWrongFileTypeConfirmation();
	            }

	            this._activity.Proceed();
	        }
	    }

        /// <summary>
        /// Perform the proceed action
        /// </summary>
        protected virtual void Proceed()
        {
            this._activity.Proceed();
        }

        /// <summary>
        /// Has a side effect: also sets CanSelectFile, false in None, Finished and the loading and
        /// loaded states, true otherwise, e.g. true in AwaitingFileName and
        /// AwaitingLoadFileConfirmation, false in AwaitingFinishLoadFile.
        /// </summary>
        private bool CanProceed()
        {
            this.CanSelectFile = _activity.State != LoadSoftwareState.AwaitingFinishLoadFile &&
                                 _activity.State != LoadSoftwareState.ReadyToFinish &&
                                 _activity.State != LoadSoftwareState.FileLoadedToDevice &&
                                 _activity.State != LoadSoftwareState.LoadedWithWarnings &&
                                 _activity.State != LoadSoftwareState.None &&
                                 _activity.State != LoadSoftwareState.Finished;

            // Enabled exactly where ProceedFromProperty does not advance the activity on its own,
            // apart from AwaitingFinishLoadFile.
            return _activity.State == LoadSoftwareState.AwaitingLoadFileConfirmation ||
                   _activity.State == LoadSoftwareState.ReadyToFinish ||
                   _activity.State == LoadSoftwareState.LoadedWithWarnings;
        }
        /// <summary>
        /// Instruction
        /// </summary>
        public Instruction Instruction
		{
			get
			{
				// AwaitingWrongFileTypeConfirmation shows the browse prompt again to match the
				// cleared name; the three loaded states share one finished message.
				switch (_activity.State)
				{
					case LoadSoftwareState.None:
						return new Instruction("");
					case LoadSoftwareState.AwaitingFileName:
					case LoadSoftwareState.FileIsOpen:
                    case LoadSoftwareState.AwaitingWrongFileTypeConfirmation:
                        return new Instruction(CommonBaseClassesText.BrowseAndSelectTheSoftwareFile);
                    case LoadSoftwareState.AwaitingLoadFileConfirmation:
						return new Instruction(Text.ClickNextToLoadTheFile);
                    case LoadSoftwareState.ReadyToFinish:
				    case LoadSoftwareState.FileLoadedToDevice:
				    case LoadSoftwareState.LoadedWithWarnings:
						return new Instruction(CellulaText.UpdateFinished + "\n" + CellulaText.PleaseCheckTheSoftwareVersionOnTheDevice,
                            Text.ClickFinishToCloseTheActivity);
                    case LoadSoftwareState.AwaitingFinishLoadFile:
                        return new Instruction(CellulaText.SeeTheUpdateStatusOnTheDeviceDisplay,
                            CellulaText.DoNotCloseThisTaskUntilTheUpdateHasFinished, InstructionCharacter.Warning);
                    case LoadSoftwareState.Finished:
						return new Instruction(Text.ReportExportedInstruction);
					default:
					    throw new ArgumentOutOfRangeException();
				}
			}
		}

        /// <summary>
        /// Get the proceed label.
        /// </summary>
        public string ProceedLabel
        {
            get
            {
                // Next for the selection and loading states, Finish once the file has been loaded
                // or the activity has finished.
                switch (_activity.State)
                {
                    case LoadSoftwareState.AwaitingFileName:
                    case LoadSoftwareState.FileIsOpen:
                    case LoadSoftwareState.AwaitingLoadFileConfirmation:
                    case LoadSoftwareState.AwaitingFinishLoadFile:
                    case LoadSoftwareState.None:
                        return Properties.Text.Next;
                    case LoadSoftwareState.ReadyToFinish:
                        return Properties.Text.Finish;
                    case LoadSoftwareState.FileLoadedToDevice:
                    case LoadSoftwareState.LoadedWithWarnings:
                    case LoadSoftwareState.Finished:
                        return Properties.Text.Finish;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void DoWrongFileTypeConfirmation()
	    {
	        try
	        {
	            // The result callback is empty, so the answer does not change the flow; a failure
	            // while raising is logged rather than thrown, so ProceedFromProperty still
	            // proceeds the activity.
	            this.OkWrongFileTypeConfirmationRequest.Raise(
	                new OkDialog
	                {
	                    Title = Text.LoadCellData,
	                    Content = Text.TheSelectedFileDoesNotMatch
	                },
	                r => {});
	        }
	        catch (Exception ex)
	        {
	            _logger.Error(ex);
	        }
        }

        /// <summary>
        /// Bool to set whether or not selecting a file from disk should be allowed
        /// </summary>
	    public bool CanSelectFile
	    {
	        get { return _canSelectFile; }
	        set
	        {
	            _canSelectFile = value;
                this.RaisePropertyChanged("CanSelectFile");
	        }
	    }

        private void OpenServiceManual()
        {
            _mediaManager.OpenDocument("MarcoPoloSvcManualDocumentNumber");
        }

        /// <summary>
        /// Checks the same document key that OpenServiceManual opens, so both refer to one document
        /// and must be changed together.
        /// </summary>
        public bool HasOpenServiceManual => _mediaManager.IsDocumentAvailable("MarcoPoloSvcManualDocumentNumber");
        #endregion
    }
}
