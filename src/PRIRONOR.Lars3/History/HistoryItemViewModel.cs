/*
 * Pairs one history item with a selection flag for list binding. IsSelected raises PropertyChanged
 * only when its value actually changes.
 */
namespace PRIRONOR.Lars3.History
{
    public class HistoryItemViewModel : ObservableObject
    {
        public IHistoryItem Item { get; internal set; }

        private bool _isSelected;
        public bool IsSelected {
            get { return _isSelected; }
            set {
                if (value == _isSelected)
                    return;

                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
