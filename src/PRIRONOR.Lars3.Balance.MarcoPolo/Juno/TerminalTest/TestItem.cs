namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.TerminalTest
{
    using Style.Controls;

    /// <summary>
    /// One terminal test of the list: its display name, the test it runs and its result mark.
    /// </summary>
    public class TestItem : ObservableObject
    {
        private ItemStatus _status = ItemStatus.NotStarted;

        public TestItem(string name, TestType type)
        {
            Label = name;
            Type = type;
        }

        public string Label { get; }

        public TestType Type { get; }

        public ItemStatus Status
        {
            get { return _status; }
            set
            {
                if (value != _status)
                {
                    _status = value;
                    RaisePropertyChanged();
                }
            }
        }
    }
}
