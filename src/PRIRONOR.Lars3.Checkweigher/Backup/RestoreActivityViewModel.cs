using PRIRONOR.Lars3.Logging;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// The view model of the <see cref="RestoreActivity"/>: the backups on record by age, the one
    /// the user picks, and the commands to restore it to the device and to finish.
    /// </summary>
    public class RestoreActivityViewModel : ObservableObject, IViewModel
    {
        private readonly RestoreActivity _activity;
        private readonly ILogger _logger = new Logger();
        private RestoreItem _selectedItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The instance of the restore activity to work on.</param>
        public RestoreActivityViewModel(RestoreActivity activity)
        {
            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;
            RestoreCommand = new DelegateCommand(Restore, CanRestore);
            FinishCommand = new DelegateCommand(_activity.Finish, CanFinish);
        }

        /// <summary>
        /// Gets the command to restore the selected backup to the device.
        /// </summary>
        public DelegateCommand RestoreCommand { get; }

        /// <summary>
        /// Gets the command to finish the activity.
        /// </summary>
        public DelegateCommand FinishCommand { get; }

        /// <summary>
        /// Gets the backups of the last 7 days.
        /// </summary>
        public ObservableCollection<RestoreItem> ThisVisitItems => _activity.ThisVisitItems;

        /// <summary>
        /// Gets the backups of the last year before them.
        /// </summary>
        public ObservableCollection<RestoreItem> LastVisitItems => _activity.LastVisitItems;

        /// <summary>
        /// Gets the backups older than a year.
        /// </summary>
        public ObservableCollection<RestoreItem> EarlierVisitItems => _activity.EarlierVisitItems;

        /// <summary>
        /// Gets or sets the backup to restore.
        /// </summary>
        public RestoreItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
                RestoreCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets the state of the restore.
        /// </summary>
        public RestoreActivityState State => _activity.State;

        /// <summary>
        /// Gets the name of the activity.
        /// </summary>
        public string Name => _activity.Name;

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(State));
            RestoreCommand.RaiseCanExecuteChanged();
            FinishCommand.RaiseCanExecuteChanged();
        }

        private bool CanRestore()
        {
            return SelectedItem != null && (_activity.State == RestoreActivityState.Ready || _activity.State == RestoreActivityState.RestoringFailed);
        }

        /// <summary>
        /// A backup not yet downloaded from the DSM is downloaded first.
        /// </summary>
        private async void Restore()
        {
            try
            {
                var item = SelectedItem;
                if (!item.IsDownloaded)
                {
                    await _activity.Download(item);
                }

                await _activity.RestoreToDevice(item);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private bool CanFinish()
        {
            return _activity.State != RestoreActivityState.Restoring;
        }
    }
}
