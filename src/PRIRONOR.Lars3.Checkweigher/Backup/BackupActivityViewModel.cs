using PRIRONOR.Lars3.Checkweigher.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// The view model of the <see cref="BackupActivityView"/>.
    /// </summary>
    public class BackupActivityViewModel : ObservableObject, IViewModel, ISortableViewModel
    {
        /// <summary>
        /// The activity owns the backup list; this view model only subscribes to its change events
        /// and wraps the list in a sorted view.
        /// </summary>
        private readonly BackupActivity _activity;
        private readonly ListCollectionView _backups;
        private readonly ILogger _logger = new Logger();
        /// <summary>
        /// Starts sorted by name ascending, so the first click on the name header flips it to
        /// descending.
        /// </summary>
        private readonly Sorter _sorter = new Sorter("Name", Sorter.Direction.Ascending);

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The instance of the backup activity to work on.</param>
        public BackupActivityViewModel(BackupActivity activity)
        {
            _activity = activity;
            // Any activity property change re-raises every state-dependent property, because the
            // view model cannot tell which of them the change affects.
            _activity.PropertyChanged += _activity_PropertyChanged;
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            SortCommand = new DelegateCommand<string>(Sort);
            // Backups already present get a handler here; backups added later get one in
            // Backups_CollectionChanged, so both paths must stay in step.
            foreach (var backup in _activity.Backups)
            {
                backup.PropertyChanged += Backup_PropertyChanged;
            }
            _activity.Backups.CollectionChanged += Backups_CollectionChanged;
            FileHeaderItem = new HeaderItemViewModel(this, "Name");
            CreatedOnHeaderItem = new HeaderItemViewModel(this, "Created");
            StatusHeaderItem = new HeaderItemViewModel(this, "Status");
            // The view is built last, after the sorter exists, so CustomSort is applied from the
            // first enumeration.
            _backups = new ListCollectionView(_activity.Backups) { CustomSort = _sorter };
        }

        /// <summary>
        /// Gets the view model for the file header item.
        /// </summary>
        public HeaderItemViewModel FileHeaderItem { get; }

        /// <summary>
        /// Gets the view model for the created on header item.
        /// </summary>
        public HeaderItemViewModel CreatedOnHeaderItem { get; }

        /// <summary>
        /// Gets the view model for the status header item.
        /// </summary>
        public HeaderItemViewModel StatusHeaderItem { get; }

        /// <summary>
        /// Gets the instruction object that shows instructions to the user for each state.
        /// </summary>
        public Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case BackupActivityState.ScanningBackups:
                        return new Instruction(CheckweigherText.RetreivingBackupListInstruction);
                    case BackupActivityState.SelectingBackups:
                        // In manual mode the user browses for a folder to import rather than
                        // selecting files, so the selecting state shows a different text.
                        return _activity.Mode == BackupActivityMode.Import ? new Instruction(CheckweigherText.BrowseToRepositoryInstruction) : new Instruction(CheckweigherText.SelectFilesToBackupInstruction);
                    case BackupActivityState.StoringBackups:
                        return new Instruction(CheckweigherText.SavingFilesInstruction);
                    case BackupActivityState.ScanningFailed:
                        return new Instruction(CheckweigherText.RetrievingBackupListFailedInstruction, InstructionCharacter.Danger);
                    case BackupActivityState.StoringSucceeded:
                        return new Instruction(CheckweigherText.BackupSucceededInstruction, InstructionCharacter.Success);
                    case BackupActivityState.StoringFailed:
                        return new Instruction(CheckweigherText.BackupFailedInstruction, InstructionCharacter.Danger);
                    default:
                        // States without their own text show an empty instruction rather than a
                        // stale one.
                        return new Instruction("");
                }
            }
        }

        /// <summary>
        /// Imports a directory to the local database of the node.
        /// </summary>
        /// <param name="directory">The directory to import from.</param>
        public async void ImportDirectory(string directory)
        {
            // Import errors are swallowed here, so the async void call never raises an unhandled
            // exception on the UI thread.
            try
            {
                await _activity.ImportDirectory(directory);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the command to proceed to the next action.
        /// </summary>
        public DelegateCommand ProceedCommand { get; }

        /// <summary>
        /// Gets the command to switch the sorted column.
        /// </summary>
        public DelegateCommand<string> SortCommand { get; }

        /// <summary>
        /// Gets a collection view of the backups.
        /// </summary>
        public ICollectionView Backups => _backups;

        /// <summary>
        /// Gets a value indicating if all backups are selectable for an "all selected" checkbox.
        /// </summary>
        public bool CanSelectAll => _backups != null && !_backups.IsEmpty;

        /// <summary>
        /// Gets a value indicating if the user can modify the selection of backups.
        /// </summary>
        public bool CanModifySelection => _activity.State == BackupActivityState.SelectingBackups;

        /// <summary>
        /// Gets or sets a value indicating if all given backups are selected.
        /// </summary>
        public bool AllSelected
        {
            get
            {
                // Items that cannot be selected count as selected, so an empty selection of
                // selectable items is still "all selected". An empty list always reports false.
                return _backups != null && !_backups.IsEmpty && _backups.Cast<IBackup>().All(item => item.Selected || !item.IsSelectable);
            }

            set
            {
                // This sets Selected on every item, including ones that are not selectable.
                foreach (IBackup item in _backups)
                {
                    item.Selected = value;
                }
                RaisePropertyChanged(nameof(AllSelected));
            }
        }

        /// <summary>
        /// Gets a value indicating if the import directory textbox and button are selectable.
        /// </summary>
        public bool CanSelectImportDirectory => _activity.Mode == BackupActivityMode.Import;

        /// <summary>
        /// Gets a value indicating if there are any backups available for selecting.
        /// </summary>
        public bool HasBackups => _activity.Backups.Any();

        /// <summary>
        /// Gets the property that is used for sorting.
        /// </summary>
        public string SortedProperty => _sorter.SortedProperty;

        /// <summary>
        /// Gets the sorting direction.
        /// </summary>
        public Sorter.Direction SortDirection => _sorter.SortDirection;

        /// <summary>
        /// Gets the name of the activity.
        /// </summary>
        /// <returns>Name of the activity.</returns>
        public string Name => _activity.Name;

        private void Backups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions get a handler; removed or reset items are not unsubscribed.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    ((IBackup)item).PropertyChanged += BackupActivityViewModel_PropertyChanged;
                }
            }
        }

        private void BackupActivityViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(AllSelected));
        }

        private void Backup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(AllSelected));
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(AllSelected));
            RaisePropertyChanged(nameof(CanSelectAll));
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(CanModifySelection));
            RaisePropertyChanged(nameof(HasBackups));
        }

        /// <summary>
        /// Failed or finished states keep the button enabled so the user can leave the activity;
        /// while selecting, at least one backup must be selected.
        /// </summary>
        private bool CanProceed()
        {
            // proceed button is always available if activity decides that the user could not continue, so if things have failed.
            return (_activity.State == BackupActivityState.SelectingBackups && _activity.Backups.Any(b => b.Selected))
                   || _activity.State == BackupActivityState.ScanningFailed
                   || _activity.State == BackupActivityState.StoringFailed
                   || _activity.State == BackupActivityState.StoringSucceeded;
        }

        private async void Proceed()
        {
            try
            {
                // The same command either starts the backup or, in any other allowed state,
                // finishes the activity.
                if (_activity.State == BackupActivityState.SelectingBackups)
                {
                    await _activity.Backup();
                }
                else
                {
                    _activity.Finish();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private void Sort(string propertyName)
        {
            _sorter.SortedProperty = propertyName;
            // The direction toggles even when a different column is chosen, so switching columns
            // keeps alternating rather than resetting to ascending.
            _sorter.SortDirection = _sorter.SortDirection == Sorter.Direction.Ascending ? Sorter.Direction.Descending : Sorter.Direction.Ascending;
            // The collection view caches its order, so it must be refreshed after the sorter
            // changes.
            _backups.Refresh();
            RaisePropertyChanged(nameof(SortedProperty));
            RaisePropertyChanged(nameof(SortDirection));
        }
    }
}
