namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// A usage counter of the balance as the clear counter activity shows it: its translated name,
    /// its value and whether the user marked it to be cleared.
    /// </summary>
    public class Counter : ObservableObject
    {
        private bool _clear;

        public string Name { get; set; }

        public string Value { get; set; }

        public bool Clear
        {
            get { return _clear; }
            set
            {
                if (value != _clear)
                {
                    _clear = value;
                    RaisePropertyChanged(nameof(Clear));
                }
            }
        }
    }
}
