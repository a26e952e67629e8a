/*
 * Column header model that reports whether its column is the current sort column, and in which
 * direction, by reading SortedProperty and SortDirection from a shared sortable view model.
 */
using System.ComponentModel;

namespace PRIRONOR.Lars3.History
{
    public class HeaderItemViewModel : ObservableObject
    {
        private readonly ISortableViewModel _viewModel;

        public string Property { get; }

        public string Label { get; }

        public bool IsSortedAscending
        {
            get { return _viewModel.SortedProperty == Property && _viewModel.SortDirection == Sorter.Direction.Ascending; }
        }

        public bool IsSortedDescending
        {
            get { return _viewModel.SortedProperty == Property && _viewModel.SortDirection == Sorter.Direction.Descending; }
        }

        public HeaderItemViewModel(ISortableViewModel viewModel, string property, string label)
        {
            _viewModel = viewModel;
            _viewModel.PropertyChanged += _viewModel_PropertyChanged;

            Property = property;
            Label = label;
        }

        private void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An empty property name means all properties changed, so it counts as a sort change.
            // Both flags are raised because flipping the direction swaps which one is true.
            if (e.PropertyName == "" || e.PropertyName == "SortedProperty" || e.PropertyName == "SortDirection") {
                RaisePropertyChanged("IsSortedAscending");
                RaisePropertyChanged("IsSortedDescending");
            }
        }
    }
}
