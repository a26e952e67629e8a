/*
 * Holds one tolerance profile for display: a title, names, three row collections (the profile
 * itself, its calibration part and its minimum-weigh part) and visibility flags for the last two.
 * Refresh walks all three collections, skips any that are still null, and refreshes each row view
 * model in them.
 */
using PRIRONOR.Lars3.Balance.Report.SettingsReport;

namespace PRIRONOR.Lars3.Balance.DaVinci.Report.SettingsReport
{
    public class ToleranceProfileItem : ObservableObject
    {
        public string ToleranceProfileTitle { get; set; }

        public string TolProfName { get; set; }

        public string TolProfCalName { get; set; }

        public string TolProfMinName { get; set; }

        public ProjectedObservableCollection<ToleranceProfileItemViewModel, SettingsItem> ToleranceProfile { get; set; }

        public ProjectedObservableCollection<ToleranceProfileItemViewModel, SettingsItem> ToleranceProfileCalibration { get; set; }

        public ProjectedObservableCollection<ToleranceProfileItemViewModel, SettingsItem> ToleranceProfileMinWeigh { get; set; }

        /// <summary>
        /// These flags are plain auto-properties, so setting them raises no PropertyChanged, unlike
        /// the setters in ToleranceProfileItemViewModel.
        /// </summary>
        public bool TolProfCalVisible { get; set; }

        public bool TolProfMinVisible { get; set; }

        //The reason to call refresh is because change the ValueOptions on ValueAsFoundRow or ValueAsLeftRow 
        //doesn't triger PropertyChange on the row.
        public void Refresh()
        {
            // The null checks let Refresh run before all three collections are assigned.
            if (ToleranceProfile != null)
            {
                foreach (ToleranceProfileItemViewModel i1 in ToleranceProfile)
                {
                    i1.Refresh();
                }
            }

            if (this.ToleranceProfileCalibration != null)
            {
                foreach (ToleranceProfileItemViewModel i2 in this.ToleranceProfileCalibration)
                {
                    i2.Refresh();
                }
            }

            if (this.ToleranceProfileMinWeigh != null)
            {
                foreach (ToleranceProfileItemViewModel i3 in this.ToleranceProfileMinWeigh)
                {
                    i3.Refresh();
                }
            }
        }
    }
}
