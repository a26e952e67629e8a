/*
 * Wraps a ResetPxStatisticsActivity for the view. It exposes the activity's state, rows and error
 * list and turns the state into instruction text and command availability. Each PropertyChanged
 * from the activity is forwarded as changes to every dependent property, and both commands are
 * re-checked, so the view follows state moves made by the activity. Reset asks for confirmation
 * and calls ResetStatisticAsync only when the user confirms; Finish delegates to the activity's
 * Proceed. Two converters map the state to grid enabling and to error-grid visibility.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.ResetPxStatistics
{
    public class ResetPxStatisticsActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private ResetPxStatisticsActivity _activity;
        private IMediaManager _mediaManager;
        public string Name { get { return _activity.Name; } }

        public ResetPxStatisticsState ActResetPxStatisticsState
        {
            get
            {
                return _activity.ActResetPxStatisticsState;
            }
        }

        public DelegateCommand ProceedCommand { get; }
        public DelegateCommand ResetStatisticAsyncCommand { get; }
        public InteractionRequest<IConfirmation> ResetConfirmationRequest { get; }

        public ObservableCollection<IInMotionTestError> ErrorList
        {
            get { return _activity.ErrorList; }
        }
        public DelegateCommand LinkCommand { get; }

        /// <summary>
        /// Read and written through the value registered against the activity in the constructor,
        /// not through a local field.
        /// </summary>
        public bool AllSelected
        {
            get { return GetProperty<bool>("AllSelected"); }
            set { SetProperty("AllSelected", value); }
        }

        public ObservableCollection<InMotionPxDeviceStatistic> PxDeviceStatistics
        {
            get { return GetProperty<ObservableCollection<InMotionPxDeviceStatistic>>("PxDeviceStatistics"); }
            set
            {
                SetProperty("PxDeviceStatistics", value);
                RaisePropertyChanged("PxDeviceStatistics");
            }
        }

        /// <summary>
        /// Runs for any activity property, whichever one changed, so everything derived from the
        /// activity is announced again.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ActResetPxStatisticsState");
            RaisePropertyChanged("Instruction");
            RaisePropertyChanged("ProceedLabel");
            RaisePropertyChanged("PxDeviceStatistics");
            RaisePropertyChanged("AllSelected");

            ProceedCommand.RaiseCanExecuteChanged();
            ResetStatisticAsyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Selection asks the user to pick rows, ResetState asks them to wait, ResetDoneState has
        /// an empty second line and ResetErrorState is shown as an error. Any other value gives an
        /// empty instruction.
        /// </summary>
        public Instruction Instruction
        {
            get
            {
                switch (ActResetPxStatisticsState)
                {
                    case ResetPxStatisticsState.WaitStatisticSelectionState:
                        return new Instruction(InMotionText.ResetStatisticsInstruktion, InMotionText.ClickFinishToEndTheTask);
                    case ResetPxStatisticsState.ResetState:
                        return new Instruction(InMotionText.ResetAndUpdateTheStatistic, InMotionText.PleaseWait);
                    case ResetPxStatisticsState.ResetDoneState:
                        return new Instruction(InMotionText.ResetStatisticDoneInstruktion, "");
                    case ResetPxStatisticsState.ResetErrorState:
                        return new Instruction(InMotionText.UpdateFailed, InMotionText.ClickFinishToEndTheTask, InstructionCharacter.Error);
                    default:
                        return new Instruction("");
                }
            }
        }

        public string ProceedLabel { get { return PRIRONOR.Lars3.Properties.Text.Finish; } }
        /// <summary>
        /// Finish is off while a reset runs and while any row is still marked, so the user must
        /// reset or unmark rows before finishing.
        /// </summary>
        protected virtual bool CanProceed()
        {
            return ActResetPxStatisticsState != ResetPxStatisticsState.ResetState && !_activity.HasUnsavedData;
        }

        /// <summary>
        /// Reset needs at least one marked row and is off while a reset is already running.
        /// </summary>
        protected virtual bool CanReset()
        {
            return PxDeviceStatistics.Any(o => o.Clear) && !(ActResetPxStatisticsState == ResetPxStatisticsState.ResetState);
        }

        private async Task Proceed()
        {
            await _activity.Proceed();
        }

        /// <summary>
        /// The activity handler is attached last, after both commands exist, because it calls
        /// RaiseCanExecuteChanged on them.
        /// </summary>
        public ResetPxStatisticsActivityViewModel(ResetPxStatisticsActivity activity, IMediaManager mediaManager)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            RegisterProperty<bool>(_activity, "AllSelected");
            RegisterProperty<ObservableCollection<InMotionPxDeviceStatistic>>(_activity, "PxDeviceStatistics");
            LinkCommand = new DelegateCommand(Link);
            ProceedCommand = new DelegateCommand(async () => { await Proceed(); }, CanProceed);
            ResetStatisticAsyncCommand = new DelegateCommand(async () => { await ResetStatistics(); }, CanReset);
            ResetConfirmationRequest = new InteractionRequest<IConfirmation>();
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// The answer arrives in the callback. The reset runs only when the user confirms; Cancel
        /// leaves the state and the rows unchanged.
        /// </summary>
        private async Task ResetStatistics()
        {
            try
            {
                ResetConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.OkCancel) { Title = InMotionText.ResetStatisticsTitle, Content = InMotionText.DoYouReallyWantToResetTheStatistics },
                    async r =>
                    {
                        if (r.Confirmed)
                            await _activity.ResetStatisticAsync();
                    });

                await Task.FromResult(0);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// The link and HasLink both pass the same document key to the media manager.
        /// </summary>
        private void Link()
        {
            _mediaManager.OpenDocument("InMotionFirmwareReleaseNotesDocumentNumber");
        }

        public bool HasLink { get { return _mediaManager.IsDocumentAvailable("InMotionFirmwareReleaseNotesDocumentNumber"); } }
    }

    /// <summary>
    /// Enables the grid only in the selection and done states; null or any other state gives
    /// "false". ConvertBack throws, so only state-to-view bindings work.
    /// </summary>
    public class IsGridEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                ResetPxStatisticsState state = (ResetPxStatisticsState)value;
                if (state == ResetPxStatisticsState.WaitStatisticSelectionState || state == ResetPxStatisticsState.ResetDoneState)
                {
                    return "true";
                }
                else
                {
                    return "false";
                }
            }
            else
            {
                return "false";
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows the error grid only in ResetErrorState; null or any other state gives "Collapsed".
    /// ConvertBack throws, so only state-to-view bindings work.
    /// </summary>
    public class IsErrorGridVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                ResetPxStatisticsState state = (ResetPxStatisticsState)value;
                if (state == ResetPxStatisticsState.ResetErrorState)
                {
                    return "Visible";
                }
                else
                {
                    return "Collapsed";
                }
            }
            else
            {
                return "Collapsed";
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
