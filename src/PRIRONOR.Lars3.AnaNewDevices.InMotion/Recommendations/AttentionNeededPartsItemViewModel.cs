/*
 * Wraps one AttentionNeededPartsItem for editing with validation. The constructor registers the
 * item's three string properties by name, and each wrapper property reads and writes through
 * GetProperty and SetProperty with that same key, so the key strings must match exactly.
 */
using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.Style.Controls;
using Text = PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties.InMotionText;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Recommendations {
  public class AttentionNeededPartsItemViewModel : ValidatableObservableObject {
    public AttentionNeededPartsItemViewModel(AttentionNeededPartsItem settingsItem) {
      SettingsItem = settingsItem;
      // A fresh GUID per view model instance; it is not stored on the wrapped item.
      Id = Guid.NewGuid().ToString();
      RegisterProperty<string>(SettingsItem, "RecommendedAction");
      RegisterProperty<string>(SettingsItem, "PartName");
      RegisterProperty<string>(SettingsItem, "RecommendationRemarks");
    }
    /// <summary>
    /// A new two-entry collection is built on every read, so no two bindings share one instance.
    /// </summary>
    public ObservableCollection<string> RecommendedActionOptions => new ObservableCollection<string>{
      Text.ReplaceAtNextService,
      Text.IncreaseAttention
    };

    public string RecommendedAction {
      get { return GetProperty<string>("RecommendedAction"); }
      set { SetProperty("RecommendedAction", value); }
    }
    public string PartName {
      get { return GetProperty<string>("PartName"); }
      set { SetProperty("PartName", value); }
    }
    public string RecommendationRemarks {
      get { return GetProperty<string>("RecommendationRemarks"); }
      set { SetProperty("RecommendationRemarks", value); }
    }
    public string Id { get; }
    public AttentionNeededPartsItem SettingsItem { get; } 
  }
}
