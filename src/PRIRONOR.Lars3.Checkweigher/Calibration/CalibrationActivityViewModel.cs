/*
 * Presents a CalibrationActivity to the view. It turns the activity's State and Mode into
 * instruction texts, labels, flags and command availability, and passes button presses back to the
 * activity. Each State change from the activity re-evaluates all four commands and re-raises every
 * derived property, so the getters need no tracking of their own. The two file-path properties are
 * registered for validation, and in the file-selection states Proceed is enabled only once the
 * relevant path has no errors. The newer-order notice and the delete confirmation are shown
 * through interaction requests.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using PRIRONOR.Lars3.Checkweigher.Calibration;
using PRIRONOR.Lars3.Checkweigher.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.Checkweigher.Calibration
{
	public class CalibrationActivityViewModel : ValidatableObservableObject, IViewModel
	{
		private readonly CalibrationActivity _activity;
		private readonly ILogger _logger = new Logger();

		public CalibrationActivityViewModel(CalibrationActivity activity)
		{
			_activity = activity;

			_activity.PropertyChanged += _activity_PropertyChanged;

			ProceedCommand = new DelegateCommand(Proceed, CanProceed);
			SuspendCommand = new DelegateCommand(Suspend, CanSuspend);
			CreateCommand = new DelegateCommand(Create, CanCreate);
			DeleteCommand = new DelegateCommand(Delete, CanDelete);

			NewerOrderNotificationRequest = new InteractionRequest<INotification>();
			DeleteConfirmationRequest = new InteractionRequest<IConfirmation>();

			// These names are the ones passed to GetErrors in CanProceed and compared in the
			// PropertyChanged handler below.
			RegisterProperty<string>(_activity, "OrderExportFile");
			RegisterProperty<string>(_activity, "ResultImportFile");
		}

		public DelegateCommand ProceedCommand { get; }
		public DelegateCommand SuspendCommand { get; }
		public DelegateCommand CreateCommand { get; }
		public DelegateCommand DeleteCommand { get; }

		public bool IsSuspensible => _activity.State == CalibrationActivityState.OrderTransferred;

		public bool CanSelectExportFile => _activity.Mode == CalibrationActivityMode.Manual &&
		                                   _activity.State == CalibrationActivityState.OrderReady;

		public bool CanSelectImportFile =>
			_activity.Mode == CalibrationActivityMode.Manual && _activity.State == CalibrationActivityState.OrderTransferred;

		public bool HasOrder => _activity.State != CalibrationActivityState.NoOrder;

		public bool HasNoOrder => _activity.State == CalibrationActivityState.NoOrder;

		public bool HasResult => _activity.State == CalibrationActivityState.ResultsTransferred;

		public InteractionRequest<INotification> NewerOrderNotificationRequest { get; }
		public InteractionRequest<IConfirmation> DeleteConfirmationRequest { get; }
		
		public string OrderExportFile
		{
			get => GetProperty<string>();
			set => SetProperty(value);
		}

		public string ResultImportFile
		{
			get => GetProperty<string>();
			set => SetProperty(value);
		}

		public Calibration Order
		{
			get
			{
				// Reading Order has a side effect. When the activity reports a newer order, a
				// check is queued at ApplicationIdle instead of being run inside the getter, so
				// the binding completes first. Each such read queues another check, and
				// CheckForNewerOrder re-tests the flag when it runs.
				if (_activity.HasNewerOrder)
				{
					Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
						new Action(() => { CheckForNewerOrder(); }));
				}

				return _activity.Calibration;
			}
		}

		public string ProceedLabel
		{
			get
			{
				// Returns Finish for exactly the states in which Proceed finishes the activity,
				// and Next for every other state, including the in-progress states where Proceed
				// does nothing.
				switch (_activity.State)
				{
					case CalibrationActivityState.NoOrder:
					case CalibrationActivityState.OrderExpired:
					case CalibrationActivityState.ResultsTransferred:
						return Text.Finish;
				}

				return Text.Next;
			}
		}

		public Instruction Instruction
		{
			get
			{
				// Manual and online mode differ only in OrderReady and OrderTransferred; any state
				// not listed gives null.
				switch (_activity.State)
				{
					case CalibrationActivityState.NoOrder:
						return new Instruction(CheckweigherText.NoOrderInstruction, InstructionCharacter.Info);
					case CalibrationActivityState.OrderReady:
						return _activity.Mode == CalibrationActivityMode.Manual
							? new Instruction(CheckweigherText.OrderReadyManualInstruction)
							: new Instruction(CheckweigherText.OrderReadyOnlineInstruction);
					case CalibrationActivityState.OrderTransferring:
						return new Instruction(CheckweigherText.OrderTransferringInstruction);
					case CalibrationActivityState.OrderTransferred:
						return _activity.Mode == CalibrationActivityMode.Manual
							? new Instruction(CheckweigherText.OrderTransferredManualInstruction)
							: new Instruction(CheckweigherText.OrderTransferredOnlineInstruction);
					case CalibrationActivityState.OrderTransferFailed:
						return new Instruction(CheckweigherText.OrderTransferFailedInstruction, InstructionCharacter.Info);
					case CalibrationActivityState.CheckingForResults:
						return new Instruction(CheckweigherText.ResultsTransferringInstruction);
					case CalibrationActivityState.NoResultsAvailable:
						return new Instruction(CheckweigherText.NoResultsAvailableInstruction, InstructionCharacter.Info);
					case CalibrationActivityState.ResultsTransferred:
						return new Instruction(CheckweigherText.ResultsTransferredInstruction, InstructionCharacter.Positive);
					case CalibrationActivityState.ResultTransferFailed:
						return new Instruction(CheckweigherText.ResultTransferFailedInstruction, InstructionCharacter.Info);
					case CalibrationActivityState.OrderExpired:
						return new Instruction(CheckweigherText.OrderExpiredInstruction, InstructionCharacter.Info);
				}

				return null;
			}
		}

		public string OrderStateDescription
		{
			get
			{
				switch (_activity.State)
				{
					case CalibrationActivityState.OrderExpired:
						return "Order is expired";
					case CalibrationActivityState.OrderReady:
						return "Order received from MiraCal";
					case CalibrationActivityState.OrderTransferred:
						return "Order is pending on checkweigher";
					case CalibrationActivityState.NoResultsAvailable:
						return "Order is pending on checkweigher";
					case CalibrationActivityState.ResultsTransferred:
						return "Order is finished";
					default:
						return "";
				}
			}
		}

		public string ResultStateDescription
		{
			get
			{
				if (_activity.State == CalibrationActivityState.ResultsTransferred)
				{
					return "Result is exported to MiraCal";
				}
				else
				{
					return "";
				}
			}
		}

		public string Name => _activity.Name;

		private void CheckForNewerOrder()
		{
			if (_activity.HasNewerOrder)
			{
				var confirmation = new Confirmation(Confirmation.ConfirmationMode.Notification)
				{
					Title = "Newer order exists",
					Content = "A newer order than the suspended one exists. You may continue with the suspended order or delete it to proceed with the newer order.",
					AcceptLabel = Text.Ok
				};

				NewerOrderNotificationRequest.Raise(confirmation);
			}
		}

		/// <summary>
		/// In OrderReady and OrderTransferred the user must first supply an export or import path,
		/// and only a null result from GetErrors enables Proceed. The failure states return true so
		/// that Proceed can retry the transfer.
		/// </summary>
		private bool CanProceed()
		{
			switch (_activity.State)
			{
				case CalibrationActivityState.NoResultsAvailable:
				case CalibrationActivityState.ResultsTransferred:
				case CalibrationActivityState.NoOrder:
				case CalibrationActivityState.OrderExpired:
				case CalibrationActivityState.OrderTransferFailed:
				case CalibrationActivityState.ResultTransferFailed:
					return true;
				case CalibrationActivityState.OrderReady:
					return GetErrors("OrderExportFile") == null;
				case CalibrationActivityState.OrderTransferred:
					return GetErrors("ResultImportFile") == null;
			}

			return false;
		}

		/// <summary>
		/// As an async void command handler it cannot pass exceptions to a caller, so any failure
		/// from the activity is logged by its message and otherwise dropped. The failed transfer
		/// states map back to the same transfer call, so pressing Proceed again retries.
		/// </summary>
		private async void Proceed()
		{
			try
			{
				switch (_activity.State)
				{
					case CalibrationActivityState.OrderReady:
					case CalibrationActivityState.OrderTransferFailed:
					{
						await _activity.TransferOrder();

						break;
					}

					case CalibrationActivityState.OrderTransferred:
					case CalibrationActivityState.NoResultsAvailable:
					case CalibrationActivityState.ResultTransferFailed:
					{
						await _activity.TransferResults();

						break;
					}

					case CalibrationActivityState.NoOrder:
					case CalibrationActivityState.OrderExpired:
					case CalibrationActivityState.ResultsTransferred:
					{
						_activity.Finish();
						break;
					}
				}
			}
			catch (Exception e)
			{
				_logger.Error(e.Message);
			}
		}

		/// <summary>
		/// A State change refreshes every command and derived property. A Calibration change
		/// refreshes Order, whose getter may queue the newer-order check. A path change only
		/// re-evaluates ProceedCommand, because path validity is what gates CanProceed.
		/// </summary>
		private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "State")
			{
				ProceedCommand.RaiseCanExecuteChanged();
				SuspendCommand.RaiseCanExecuteChanged();
				DeleteCommand.RaiseCanExecuteChanged();
				CreateCommand.RaiseCanExecuteChanged();

				RaisePropertyChanged("Instruction");
				RaisePropertyChanged("ProceedLabel");
				RaisePropertyChanged("IsSuspensible");
				RaisePropertyChanged("CanSelectExportFile");
				RaisePropertyChanged("CanSelectImportFile");

				RaisePropertyChanged("OrderExportFile");
				RaisePropertyChanged("ResultImportFile");

				RaisePropertyChanged("HasOrder");
				RaisePropertyChanged("HasNoOrder");
				RaisePropertyChanged("HasResult");
				RaisePropertyChanged("OrderStateDescription");
				RaisePropertyChanged("ResultStateDescription");
			}

			if (e.PropertyName == "Calibration")
			{
				RaisePropertyChanged("Order");
			}

			if (e.PropertyName == "OrderExportFile" || e.PropertyName == "ResultImportFile")
			{
				ProceedCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Suspending calls only Finish, not Delete, and CanSuspend limits it to OrderTransferred,
		/// where the order is waiting on the device.
		/// </summary>
		private void Suspend()
		{
			_activity.Finish();
		}

		private bool CanSuspend()
		{
			return _activity.State == CalibrationActivityState.OrderTransferred;
		}

		/// <summary>
		/// Failures from CreateFakeOrder are swallowed completely, unlike Proceed, which logs them.
		/// </summary>
		private async void Create()
		{
			try
			{
				await _activity.CreateFakeOrder();
			}
			catch
			{
				// ignored
			}
		}
  
		private bool CanCreate()
		{
			return true;
		}

		/// <summary>
		/// The activity deletes only after the user accepts the dialog; declining leaves the order
		/// as it is.
		/// </summary>
		private void Delete()
		{
			DeleteConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.Confirmation)
			{
				Title = CheckweigherText.DeleteConfirmationTitle, Content = CheckweigherText.DeleteConfirmationMessage
			}, r =>
			{
				if (r.Confirmed)
				{
					_activity.Delete();
				}
			});
		}

		/// <summary>
		/// Deleting needs an order and is blocked once results have been transferred.
		/// </summary>
		private bool CanDelete()
		{
			return HasOrder && _activity.State != CalibrationActivityState.ResultsTransferred;
		}
	}
}
