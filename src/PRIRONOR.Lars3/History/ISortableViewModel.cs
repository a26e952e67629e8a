using System.ComponentModel;

namespace PRIRONOR.Lars3.History
{
    /// <summary>
    /// A list view model sorted by one property; column headers follow its changes.
    /// </summary>
    public interface ISortableViewModel : INotifyPropertyChanged
    {
        string SortedProperty { get; }

        Sorter.Direction SortDirection { get; }
    }
}
