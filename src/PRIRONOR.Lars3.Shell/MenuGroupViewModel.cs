using System.Collections.Generic;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// A menu group as the shell shows it.
    /// </summary>
    public interface IMenuGroupViewModel
    {
        string DisplayName { get; }

        IEnumerable<IMenuItemViewModel> Items { get; }

        bool IsExpanded { get; set; }
    }

    /// <summary>
    /// A menu group of the loaded device info; the display name is translated from its key.
    /// </summary>
    public class MenuGroupViewModel : ObservableObject, IMenuGroupViewModel
    {
        private readonly string _displayNameKey;
        private bool _isExpanded;

        public MenuGroupViewModel(string displayNameKey)
        {
            _displayNameKey = displayNameKey;
        }

        public string DisplayName => LocalizationManager.Translate(_displayNameKey);

        /// <summary>
        /// Returns the very list assigned, so callers can tell groups apart by their item list.
        /// </summary>
        public IEnumerable<IMenuItemViewModel> Items { get; set; } = new List<IMenuItemViewModel>();

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    RaisePropertyChanged(nameof(IsExpanded));
                }
            }
        }
    }
}
