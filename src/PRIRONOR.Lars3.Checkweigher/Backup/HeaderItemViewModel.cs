using System.ComponentModel;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// The view model for all the header item in the <see cref="BackupActivityView"/>.
    /// </summary>
    public class HeaderItemViewModel : ObservableObject
    {
        private readonly ISortableViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="HeaderItemViewModel"/> class.
        /// </summary>
        /// <param name="viewModel">The view model that has characteristics for the sorting, sorted property and sorting direction.</param>
        /// <param name="property">The property that this header item is for, i.e. when this property is sorted, this item is marked.</param>
        public HeaderItemViewModel(ISortableViewModel viewModel, string property)
        {
            _viewModel = viewModel;
            _viewModel.PropertyChanged += _viewModel_PropertyChanged;
            Property = property;
        }

        /// <summary>
        /// Gets the property to sort on.
        /// </summary>
        public string Property { get; }

        /// <summary>
        /// Gets a value indicating whether this header item is sorted ascending.
        /// </summary>
        public bool IsSortedAscending
        {
            // A header is marked only when its own column is the sorted one, so at most one header
            // shows an arrow.
            get { return _viewModel.SortedProperty == Property && _viewModel.SortDirection == Sorter.Direction.Ascending; }
        }

        /// <summary>
        /// Gets a value indicating whether this header item is sorted descending.
        /// </summary>
        public bool IsSortedDescending
        {
            get { return _viewModel.SortedProperty == Property && _viewModel.SortDirection == Sorter.Direction.Descending; }
        }

        private void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // only update the visuals when the property in the view model that have changed are the sorting properties, otherwise don't update the visuals.
            if (e.PropertyName == string.Empty || e.PropertyName == "SortedProperty" || e.PropertyName == "SortDirection")
            {
                RaisePropertyChanged(nameof(IsSortedAscending));
                RaisePropertyChanged(nameof(IsSortedDescending));
            }
        }
    }
}
