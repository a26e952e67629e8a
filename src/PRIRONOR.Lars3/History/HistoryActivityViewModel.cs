/*
 * Base view model for a history screen. It wraps each activity item in a HistoryItemViewModel,
 * shows the items through a sorted ListCollectionView, tracks the item opened in the detail view
 * and exports rows to an Excel workbook. The same Sorter serves as the view's CustomSort, and its
 * state is exposed as SortedProperty and SortDirection for header view models. Derived classes
 * supply ExportHeader and ExportItem. Export gathers items in the current sorted order, builds
 * rows on the calling thread and writes the workbook on a worker thread before opening it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using OfficeOpenXml;
using Prism.Commands;

namespace PRIRONOR.Lars3.History
{
    public abstract class HistoryActivityViewModel : ObservableObject, IViewModel, ISortableViewModel
    {
        private readonly HistoryActivity _activity;
        private readonly ListCollectionView _items;
        private readonly Sorter _sorter = new Sorter();
        private IHistoryItem _detailedItem;

        public DelegateCommand<HistoryItemViewModel> DetailsCommand { get; }
        public DelegateCommand<string> SortCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand CloseCommand { get; }
        public DelegateCommand ExportCommand { get; }
        public DelegateCommand ExportSelectedCommand { get; }

        protected static readonly ILogger Logger = new Logger();

        public string Name => _activity.Name;
        public ICollectionView Items => _items;

        public bool HasSelectedItem => _detailedItem != null;
        public bool HasNoSelectedItem => _detailedItem == null;

        public string SortedProperty => _sorter.SortedProperty;
        public Sorter.Direction SortDirection => _sorter.SortDirection;

        /// <summary>
        /// An empty list returns false, so a select-all box is unchecked when there is nothing to
        /// select. The setter applies the value to every item, and each item's change re-raises
        /// AllSelected through ItemViewModel_PropertyChanged.
        /// </summary>
        public bool AllSelected {
            get
            {
                if (_items.IsEmpty)
                    return false;

                return _items.Cast<object>().All(item => ((HistoryItemViewModel) item).IsSelected);
            }
            set
            {
                foreach (var item in _items)
                    ((HistoryItemViewModel) item).IsSelected = value;

                RaisePropertyChanged("AllSelected");
            }
        }

        public virtual bool CanSelectAll => !_items.IsEmpty;

        public HistoryActivityViewModel(HistoryActivity activity)
        {
            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;

            DetailsCommand = new DelegateCommand<HistoryItemViewModel>(ShowDetails);
            SortCommand = new DelegateCommand<string>(Sort);
            BackCommand = new DelegateCommand(Back);
            CloseCommand = new DelegateCommand(Finish);
            ExportCommand = new DelegateCommand(Export, CanExport);
            ExportSelectedCommand = new DelegateCommand(ExportSelected, CanExportSelected);

            // ItemFactory builds the wrapper for each source item and subscribes to its
            // PropertyChanged.
            var converter = new ProjectedObservableCollection<HistoryItemViewModel, IHistoryItem>(
                _activity.HistoryItems,
                ItemFactory);

            // The initial order is newest first: Timestamp descending.
            _sorter.SortedProperty = "Timestamp";
            _sorter.SortDirection = Sorter.Direction.Descending;

            _items = new ListCollectionView(converter)
            {
                CustomSort = _sorter
            };
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any activity property change re-queries CanExport and CanExportSelected, so derived
            // overrides can depend on activity state.
            ExportCommand.RaiseCanExecuteChanged();
            ExportSelectedCommand.RaiseCanExecuteChanged();
        }

        private HistoryItemViewModel ItemFactory(object arg)
        {
            var item = new HistoryItemViewModel { Item = (IHistoryItem)arg };
            item.PropertyChanged += ItemViewModel_PropertyChanged;
            return item;
        }

        private void ItemViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("AllSelected");
        }

        private void Sort(string propertyName)
        {
            _sorter.SortedProperty = propertyName;
            // The direction flips on every call, even when a different column is chosen. Starting
            // from Timestamp descending, sorting by Name gives Name ascending, and a second click
            // gives Name descending.
            _sorter.SortDirection = _sorter.SortDirection == Sorter.Direction.Ascending ? Sorter.Direction.Descending : Sorter.Direction.Ascending;
            // Refresh re-sorts the view with the updated sorter. The notifications that follow let
            // header view models update their sort flags.
            _items.Refresh();

            RaisePropertyChanged(@"SortedProperty");
            RaisePropertyChanged(@"SortDirection");
        }

        private void ShowDetails(HistoryItemViewModel viewModel)
        {
            DetailedItem = viewModel.Item;
        }

        private void Back()
        {
            DetailedItem = null;
        }

        public IHistoryItem DetailedItem
        {
            get { return _detailedItem; }
            private set
            {
                _detailedItem = value;
                RaisePropertyChanged(@"DetailedItem");
                RaisePropertyChanged(@"HasSelectedItem");
                RaisePropertyChanged(@"HasNoSelectedItem");
            }
        }

        private void Finish()
        {
            _activity.Finish();
        }

        private void ExportSelected()
        {
            Export(false);
        }

        private void Export()
        {
            Export(true);
        }

        protected virtual async void Export(bool all)
        {
            try {
                var items = new List<HistoryItemViewModel>();
                // Items are taken from the sorted view, so the export follows the order shown on
                // screen.
                foreach (HistoryItemViewModel item in Items) {
                    if (all || item.IsSelected)
                        items.Add(item);
                }

                List<string[]> rows = new List<string[]>();
                foreach (HistoryItemViewModel item in items) {
                    // ExportItem must be overridden. The base returns null, ToArray on null
                    // throws, and the catch below logs it.
                    string[][] data = ExportItem(item.Item).ToArray();
                    rows.AddRange(data);

                    // A dashed line and an empty row follow every multi-row item except the last.
                    // For example, items of 4, 1 and 4 rows give 6, 1 and 4 rows, 11 in all.
                    if (data.Length > 1 && item != items.Last()) {
                        rows.Add(new[] {@"-------------------------"});
                        rows.Add(new string[0]);
                    }
                }

                // The workbook is built off the calling thread, then its path is handed to
                // Process.Start. Because the method is async void, failures are only logged and
                // never reach the command.
                FileInfo result = await Task.Run(() => ExportWorker(rows));
                Process.Start(result.ToString());
            } catch (Exception exception) {
                Logger.Error(exception);
            }
        }

        protected FileInfo ExportWorker(IList<string[]> rows)
        {
            try {
                using (ExcelPackage package = new ExcelPackage())
                {
                    ExcelWorksheet worksheet = package.Workbook.Worksheets.Add("Lars export");

                    const int headerStartRowValue = 1;
                    const int headerStartColValue = 1;
                    int rowValue = headerStartRowValue;
                    int colValue = headerStartColValue;

                    if (ExportHeader != null) {
                        foreach (string name in ExportHeader) {
                            worksheet.Cells[rowValue, colValue].Value = name;
                            colValue++;
                        }
                        // Adding 2 leaves an empty row after the header, so data starts at row 3.
                        // Without a header, data starts at row 1.
                        rowValue += 2;
                    }

                    foreach (var row in rows)
                    {
                        // Each row starts again at column 1, so an empty array produces a blank
                        // row.
                        colValue = 1;
                        foreach (var col in row)
                        {
                            worksheet.Cells[rowValue, colValue].Value = col;
                            colValue++;
                        }

                        rowValue++;
                    }

                    worksheet.Cells.AutoFitColumns();

                    var directory = Path.Combine(Path.GetTempPath(), @"Lars III\");
                    // Earlier exports in the temporary Lars III folder are deleted first. The
                    // first file that cannot be deleted ends the clean-up silently, and the export
                    // continues.
                    if (Directory.Exists(directory)) {
                        try {
                            foreach (var existingFile in Directory.EnumerateFiles(directory))
                                File.Delete(existingFile);
                        } catch { /* Ignore */ }
                    } else
                        Directory.CreateDirectory(directory);

                    // The directory string ends in a backslash, so plain concatenation with a new
                    // GUID gives a unique .xlsx path inside it.
                    var file = new FileInfo(directory + Guid.NewGuid() + ".xlsx");
                    package.SaveAs(file);
                    return file;
                }
            } catch (Exception exception) {
                Logger.Error(exception);
                // After logging, the exception is rethrown to Export, which logs it again.
                throw;
            }
        }

        protected virtual string[] ExportHeader => null;

        protected virtual IEnumerable<string[]> ExportItem(IHistoryItem item)
        {
            return null;
        }

        protected virtual bool CanExport()
        {
            return true;
        }

        protected virtual bool CanExportSelected()
        {
            return true;
        }
    }
}
