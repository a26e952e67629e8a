namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    using PRIRONOR.Lars3.Activity.Checklist;

    /// <summary>
    /// An answer option of an Aquarius checklist test item. Unlike the framework option, the name
    /// is stored as given (already translated text) and the key is set separately, so copies of an
    /// option keep both.
    /// </summary>
    public class AquariusChecklistItemOption : ObservableObject, IChecklistItemOption
    {
        private bool _isChecked;

        /// <summary>
        /// Gets or sets the text shown for the option.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the key of the option as written to records and reports.
        /// </summary>
        public string NameKey { get; set; }

        /// <summary>
        /// Gets or sets whether the option is chosen.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value != _isChecked)
                {
                    _isChecked = value;
                    RaisePropertyChanged(nameof(IsChecked));
                }
            }
        }

        /// <summary>
        /// Gets or sets the result the option stands for.
        /// </summary>
        public ExecutorResult RelatedResult { get; set; }
    }
}
