using System;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// One settings item on the report screen: its label, as-found and as-left values (written
    /// through to the item) and whether the screen lets them be edited.
    /// </summary>
    public class SettingsItemViewModel : ValidatableObservableObject
    {
        private readonly SettingsReportActivityViewModel _activityViewModel;

        public SettingsItemViewModel(SettingsItem settingsItem, SettingsReportActivityViewModel activityViewModel)
        {
            if (settingsItem == null)
            {
                throw new ArgumentNullException(nameof(settingsItem));
            }

            SettingsItem = settingsItem;
            _activityViewModel = activityViewModel;
            RegisterProperty<string>(settingsItem, nameof(Value));
            RegisterProperty<string>(settingsItem, nameof(ValueAsFound));
        }

        public SettingsItem SettingsItem { get; }

        /// <summary>
        /// The item's key, which the delete command names.
        /// </summary>
        public string Id => SettingsItem.Key;

        public string Label
        {
            get { return SettingsItem.Label; }
            set
            {
                SettingsItem.Label = value;
                RaisePropertyChanged(nameof(Label));
            }
        }

        public string Value
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        public string ValueAsFound
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        public List<string> ValueOptions => SettingsItem.ValueOptions;

        public bool HasValueOptions => ValueOptions != null && ValueOptions.Count > 0;

        public bool IsEditable => SettingsItem.IsEditable;

        public bool CanEditAsFound => IsEditable && _activityViewModel != null && _activityViewModel.CanEditAsFound;

        public bool CanEditAsLeft => IsEditable && _activityViewModel != null && _activityViewModel.CanEditAsLeft;

        public bool ShowAsFound => _activityViewModel != null && _activityViewModel.ShowAsFound;

        public bool ShowAsLeft => _activityViewModel != null && _activityViewModel.ShowAsLeft;

        /// <summary>
        /// Tells the view that everything may have changed, e.g. after the value options of the
        /// item were replaced.
        /// </summary>
        public void Refresh()
        {
            RaiseAllPropertiesChanged();
        }
    }
}
