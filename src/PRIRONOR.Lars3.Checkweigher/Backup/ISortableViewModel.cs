using System.ComponentModel;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// A view model whose list can be sorted by a column; header items read the sorting from it.
    /// </summary>
    public interface ISortableViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the property that is used for sorting.
        /// </summary>
        string SortedProperty { get; }

        /// <summary>
        /// Gets the sorting direction.
        /// </summary>
        Sorter.Direction SortDirection { get; }
    }
}
