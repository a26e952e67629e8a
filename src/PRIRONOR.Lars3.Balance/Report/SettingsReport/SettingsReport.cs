using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// The settings report of a balance: its groups in the order they are shown. Each item holds
    /// the as-found value (<see cref="SettingsItem.ValueAsFound"/>) and the as-left value
    /// (<see cref="SettingsItem.Value"/>); a report read in one mode carries only that mode's
    /// values, and <see cref="Merge"/> joins the as-found and the as-left report.
    /// </summary>
    public class SettingsReport
    {
        public List<SettingsGroup> Groups { get; set; } = new List<SettingsGroup>();

        /// <summary>
        /// A deep copy: later edits of this report do not change the copy.
        /// </summary>
        public SettingsReport Copy()
        {
            return new SettingsReport { Groups = Groups.Select(CopyGroup).ToList() };
        }

        /// <summary>
        /// Adds the groups of the other report and, for groups of the same key, its values.
        /// </summary>
        public void Merge(SettingsReport other)
        {
            if (other == null)
            {
                return;
            }

            foreach (SettingsGroup group in other.Groups)
            {
                SettingsGroup own = Groups.Find(g => g.Key == group.Key);
                if (own == null)
                {
                    Groups.Add(CopyGroup(group));
                }
                else
                {
                    MergeGroup(own, group);
                }
            }
        }

        /// <summary>
        /// Puts the values read now into the slot of the mode: as found moves them to the as-found
        /// value; with <paramref name="onlyThisMode"/> the other mode's value is cleared, so a
        /// later merge leaves it as it is.
        /// </summary>
        public void FixValuesForMode(ReportMode mode, bool onlyThisMode)
        {
            foreach (SettingsGroup group in Groups)
            {
                FixGroupValuesForMode(group, mode, onlyThisMode);
            }
        }

        /// <summary>
        /// In the listed groups an empty value of the mode is filled from the other mode's value.
        /// </summary>
        public void CopyValuesToMode(ReportMode mode, string[] groupKeys)
        {
            foreach (SettingsGroup group in Groups.Where(g => groupKeys.Contains(g.Key)))
            {
                foreach (SettingsItem item in group.Items)
                {
                    if (IsAsFound(mode))
                    {
                        if (string.IsNullOrEmpty(item.ValueAsFound))
                        {
                            item.ValueAsFound = item.Value;
                        }
                    }
                    else if (string.IsNullOrEmpty(item.Value))
                    {
                        item.Value = item.ValueAsFound;
                    }
                }
            }
        }

        public static void FixGroupValuesForMode(SettingsGroup group, ReportMode mode, bool onlyThisMode)
        {
            if (group == null)
            {
                return;
            }

            foreach (SettingsItem item in group.Items)
            {
                if (IsAsFound(mode))
                {
                    item.ValueAsFound = item.Value;
                    if (onlyThisMode)
                    {
                        item.Value = null;
                    }
                }
                else if (IsAsLeft(mode) && onlyThisMode)
                {
                    item.ValueAsFound = null;
                }
            }
        }

        /// <summary>
        /// Adds the source's items that the target lacks and takes over every value the source
        /// holds; values the source lacks (null) stay as they are.
        /// </summary>
        public static void MergeGroup(SettingsGroup target, SettingsGroup source)
        {
            if (target == null || source == null)
            {
                return;
            }

            foreach (SettingsItem item in source.Items)
            {
                SettingsItem own = target.Items.FirstOrDefault(i => i.Key == item.Key);
                if (own == null)
                {
                    target.Items.Add(CopyItem(item));
                    continue;
                }

                if (item.Value != null)
                {
                    own.Value = item.Value;
                }

                if (item.ValueAsFound != null)
                {
                    own.ValueAsFound = item.ValueAsFound;
                }
            }
        }

        private static bool IsAsFound(ReportMode mode)
        {
            return mode == ReportMode.AsFound || mode == ReportMode.AsFoundOnly;
        }

        private static bool IsAsLeft(ReportMode mode)
        {
            return mode == ReportMode.AsLeft || mode == ReportMode.AsLeftOnly;
        }

        private static SettingsGroup CopyGroup(SettingsGroup group)
        {
            return new SettingsGroup
            {
                Key = group.Key,
                Label = group.Label,
                Value = group.Value,
                IsVisible = group.IsVisible,
                IsEditable = group.IsEditable,
                Items = new ObservableCollection<SettingsItem>(group.Items.Select(CopyItem))
            };
        }

        private static SettingsItem CopyItem(SettingsItem item)
        {
            return new SettingsItem
            {
                Key = item.Key,
                Label = item.Label,
                Value = item.Value,
                ValueAsFound = item.ValueAsFound,
                ValueOptions = item.ValueOptions?.ToList(),
                IsEditable = item.IsEditable
            };
        }
    }
}
