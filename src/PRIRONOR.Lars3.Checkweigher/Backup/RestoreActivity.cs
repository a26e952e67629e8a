/*
 * Activity that lists stored backups and restores one of them. On activation it fetches all
 * backups through IBackupManager and sorts them into three collections by creation time. It then
 * downloads an item, or restores it to the device or to a folder. Restores are guarded by State:
 * they run only from Ready or RestoringFailed. Each restore moves State to Restoring and then to
 * RestoringSucceeded or RestoringFailed.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Checkweigher.Properties;
using PRIRONOR.Lars3.Connector;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    public class RestoreActivity : BaseActivity
    {
        private readonly IBackupManager _backupManager;
        private RestoreActivityState _state;

        public RestoreActivity(IBackupManager backupManager)
        {
            _backupManager = backupManager;
        }

        /// <summary>
        /// Filled by OnActivateAsync with items from the last seven days up to now; the other two
        /// collections cover the year before that and everything older.
        /// </summary>
        public ObservableCollection<RestoreItem> ThisVisitItems { get; } = new ObservableCollection<RestoreItem>();

        public ObservableCollection<RestoreItem> LastVisitItems { get; } = new ObservableCollection<RestoreItem>();

        public ObservableCollection<RestoreItem> EarlierVisitItems { get; } = new ObservableCollection<RestoreItem>();

        public override string Name => CheckweigherText.RestoreTitle;

        public void Finish()
        {
            RaiseCompleted();
        }

        /// <inheritdoc/>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                var all = await _backupManager.GetAllDsmBackups(cancellationToken);
                Filter(all, this.ThisVisitItems, System.DateTime.Today.AddDays(-7), System.DateTime.Now);
                Filter(all, this.LastVisitItems, System.DateTime.Today.AddYears(-1), System.DateTime.Today.AddDays(-7));
                // Both bounds in Filter are inclusive. An item stamped exactly at Today minus
                // seven days, or at Today minus one year, therefore appears in two lists. An item
                // stamped after Now appears in none.
                Filter(all, this.EarlierVisitItems, System.DateTime.MinValue, System.DateTime.Today.AddYears(-1));
            }
            catch (ConnectorException)
            {
                // Connector failures are reported as ConnectionRequiredException; other exceptions
                // pass through unchanged.
                throw new ConnectionRequiredException();
            }
        }

        public RestoreActivityState State
        {
            get { return _state; }

            // The event is raised only when the value actually changes.
            private set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        private void Filter(System.Collections.Generic.IEnumerable<RestoreItem> source, System.Collections.Generic.ICollection<RestoreItem> items, System.DateTime oldestDate, System.DateTime newestDate)
        {
            // The target is emptied first, so a repeated activation replaces the lists instead of
            // appending to them.
            items.Clear();
            foreach (var item in source)
            {
                if (item.Created >= oldestDate && item.Created <= newestDate)
                {
                    items.Add(item);
                }
            }
        }

        public Task Download(RestoreItem item)
        {
            // The task is stored in CurrentTask and uses the activity's cancellation token. Unlike
            // the restore methods, Download has no State guard.
            CurrentTask = _backupManager.DownloadBackup(item, CancellationTokenSource.Token);
            return CurrentTask;
        }

        public async Task RestoreToDevice(RestoreItem item)
        {
            // A retry is allowed after a failure. A restore started while one is running, or after
            // a success, throws InvalidOperationException.
            if (State != RestoreActivityState.Ready && State != RestoreActivityState.RestoringFailed)
            {
                throw new System.InvalidOperationException();
            }

            State = RestoreActivityState.Restoring;
            try
            {
                CurrentTask = _backupManager.RestoreToDevice(item.LocalFile, CancellationTokenSource.Token);
                await CurrentTask;
                State = RestoreActivityState.RestoringSucceeded;
            }
            catch
            {
                State = RestoreActivityState.RestoringFailed;
                throw;
            }
        }

        public void RestoreToDirectory(RestoreItem item, string directory)
        {
            if (State != RestoreActivityState.Ready && State != RestoreActivityState.RestoringFailed)
            {
                throw new System.InvalidOperationException();
            }

            State = RestoreActivityState.Restoring;
            try
            {
                _backupManager.RestoreToDirectory(item.LocalFile, directory);
                State = RestoreActivityState.RestoringSucceeded;
            }
            catch
            {
                State = RestoreActivityState.RestoringFailed;
                throw;
            }
        }
    }
}
