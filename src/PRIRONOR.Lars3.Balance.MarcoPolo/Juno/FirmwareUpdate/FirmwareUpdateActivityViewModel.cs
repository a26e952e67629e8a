/*
 * Presents a FirmwareUpdateActivity to a view. Name, firmware list, selected firmware and current
 * state are read straight from the activity, and each activity PropertyChanged re-raises
 * Instruction, ActFirmwareUpdateState and ProceedLabel and re-evaluates ProceedCommand. The
 * current state chooses the instruction text, the Next or Finish label and whether proceeding is
 * allowed. ProceedCommand hands control back to the activity's Proceed. LinkCommand and HasLink
 * both use the media manager with one fixed document key.
 */
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.MarcoPolo.Properties;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.FirmwareUpdate
{
	public class FirmwareUpdateActivityViewModel : ValidatableObservableObject, IViewModel
	{
		private FirmwareUpdateActivity _activity;
		private IMediaManager _mediaManager;
		
		public string Name
		{
			get
			{
				return _activity.Name;
			}
		}
        
		public ObservableCollection<IFirmware> Firmwares
		{
			get { return _activity.Firmwares; }
		}

		public FirmwareUpdateState ActFirmwareUpdateState
		{
			get { return _activity.ActFirmwareUpdateState; }
		}

		public DelegateCommand ProceedCommand
		{
			get;
		}

		public DelegateCommand LinkCommand
		{
			get;
		}

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is not checked, so every activity change refreshes all three
            // values and the command.
            RaisePropertyChanged("Instruction");
            RaisePropertyChanged("ActFirmwareUpdateState");
			RaisePropertyChanged("ProceedLabel");
			this.ProceedCommand.RaiseCanExecuteChanged();
		}

		public IFirmware SelectedFirmware
		{
			get
			{
				return _activity.SelectedFirmware;
			}
			set
			{
				_activity.SelectedFirmware = value;
				// A new selection can change CanProceed, so the command's enabled state is
				// re-queried.
				this.ProceedCommand.RaiseCanExecuteChanged();
			}
		}


		public Instruction Instruction
		{
			get
			{
				// Error states carry InstructionCharacter.Error; any state not listed gives an
				// empty instruction.
				switch (ActFirmwareUpdateState)
				{
					case FirmwareUpdateState.WaitFirmwareSelectionState:
						return new Instruction(
							MarcoPoloText.UpdatePackageInstruction,
							MarcoPoloText.ClickNextToCopyTheSoftware);
                    // Uses the same texts as the waiting state, so selecting a firmware leaves the
                    // instruction unchanged.
                    case FirmwareUpdateState.FirmWareSelectedState:
                        return new Instruction(
                            MarcoPoloText.UpdatePackageInstruction,
                            MarcoPoloText.ClickNextToCopyTheSoftware);
					case FirmwareUpdateState.DownloadFirmwareState:
						return new Instruction(
							MarcoPoloText.Updating,
							MarcoPoloText.PleaseWait);
					case FirmwareUpdateState.FirmwareDownloadDoneState:
						return new Instruction(
							MarcoPoloText.SoftwareIsCopied,
							MarcoPoloText.ClickFinishToEndTheTask);
					case FirmwareUpdateState.DownloadErrorState:
						return new Instruction(
							MarcoPoloText.UpdateFailed,
							MarcoPoloText.ClickFinishToEndTheTask,
							InstructionCharacter.Error);
                    case FirmwareUpdateState.NoFirmwareFoundState:
				        return new Instruction(
				            MarcoPoloText.NoSuitableSwFound,
				            MarcoPoloText.ClickFinishToEndTheTask,
				            InstructionCharacter.Error);
                    case FirmwareUpdateState.FileAlreadyExistState:
				        return new Instruction(
				            MarcoPoloText.FileAlreadyExistsInTheTargetStoragePlace,
				            MarcoPoloText.ClickFinishToEndTheTask,
				            InstructionCharacter.Error);
                    default:
                        return new Instruction("");
				}
			}
		}

		#region Proceed

        public string ProceedLabel
        {
            get
            {
                var state = _activity.ActFirmwareUpdateState;
                // These four end states show Finish; every other state, including the waiting and
                // download states, shows Next.
                if (state == FirmwareUpdateState.FirmwareDownloadDoneState ||
                    state == FirmwareUpdateState.DownloadErrorState ||
                    state == FirmwareUpdateState.NoFirmwareFoundState ||
                    state == FirmwareUpdateState.FileAlreadyExistState
                    )
                    return Text.Finish;
                return Text.Next;
            }
        }

        protected virtual bool CanProceed()
		{
            // FirmWareSelectedState without validation errors gives true, and
            // DownloadFirmwareState always gives false. NoFirmwareFoundState and
            // FileAlreadyExistState are allowed even with errors, so the user can always finish.
            if ((ActFirmwareUpdateState != FirmwareUpdateState.WaitFirmwareSelectionState &&
		        ActFirmwareUpdateState != FirmwareUpdateState.DownloadFirmwareState &&
                HasErrors == false) ||
                ActFirmwareUpdateState == FirmwareUpdateState.NoFirmwareFoundState ||
                ActFirmwareUpdateState == FirmwareUpdateState.FileAlreadyExistState
			)
				return true;
			return false;
		}

		private async Task Proceed()
		{
			await _activity.Proceed();
		}

		#endregion

		public string TargetPathName
		{
			get
			{
				// Kept in the base class's property store; the constructor registers this name
				// against the activity.
				return GetProperty<string>("TargetPathName");
			}
			set
			{
				SetProperty("TargetPathName", value);
				RaisePropertyChanged("TargetPathName");
			}
		}

		public FirmwareUpdateActivityViewModel(
			FirmwareUpdateActivity activity,
            IMediaManager mediaManager)
		{
			_activity = activity;

			// CanProceed is re-evaluated only when RaiseCanExecuteChanged is called, which the
			// selection setter and the activity handler do.
			ProceedCommand = new DelegateCommand(async () => await Proceed(), CanProceed);
			LinkCommand = new DelegateCommand(Link);

		    _mediaManager = mediaManager;

			RegisterProperty<string>(_activity, "TargetPathName");

			// Subscribed last, after the commands exist, because the handler calls ProceedCommand.
			_activity.PropertyChanged += _activity_PropertyChanged;
            
		}

	    private void Link()
	    {
            // Uses the same fixed key that HasLink checks, so the link is meant to be shown only
            // when this document is available.
            _mediaManager.OpenDocument("InMotionFirmwareReleaseNotesDocumentNumber");
	    }

        public bool HasLink
        {
            get
            {

                return _mediaManager.IsDocumentAvailable("InMotionFirmwareReleaseNotesDocumentNumber");
            }
        }
	}
}
