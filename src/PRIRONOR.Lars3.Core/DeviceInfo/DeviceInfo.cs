using System;
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.DeviceInfo;

namespace PRIRONOR.Lars3.Core.DeviceInfo
{
    /// <summary>
    /// A device info as read from a device-info file. Groups and items may name the DSM skills
    /// that grant them; ApplySkills keeps only what the user's skills grant.
    /// </summary>
    public class DeviceInfo : IDeviceInfo
    {
        private IList<Group> _groups;

        public string Name { get; set; }

        public IList<ConnectorInfo> Connectors { get; } = new List<ConnectorInfo>();

        public IList<SupportedModel> Models { get; } = new List<SupportedModel>();

        /// <summary>
        /// All groups as read, before any skills were applied.
        /// </summary>
        public IList<Group> AllGroups { get; } = new List<Group>();

        public IList<Item> Items { get; } = new List<Item>();

        public IList<ToolInfo> Tools { get; } = new List<ToolInfo>();

        public IList<string> Extensions { get; } = new List<string>();

        public Item Default { get; set; }

        public IEnumerable<IConnectorInfo> ConnectorInfos => Connectors;

        public IEnumerable<ISupportedModel> SupportedModels => Models;

        /// <summary>
        /// Until ApplySkills runs, every group as read.
        /// </summary>
        public IEnumerable<IGroup> Groups => _groups ?? AllGroups;

        public IEnumerable<IItem> UnGroupedItems => Items;

        public IItem DefaultItem => Default;

        public IEnumerable<IToolInfo> ToolInfos => Tools;

        public IEnumerable<string> ExtensionNamespaces => Extensions;

        /// <summary>
        /// Parameters of the device family itself, e.g. a folder its activities export to.
        /// </summary>
        public IDictionary<string, string> Parameters { get; } = new Dictionary<string, string>();

        public bool TryReadParameter(string name, ref string value)
        {
            if (!Parameters.TryGetValue(name, out var parameter))
                return false;
            value = parameter;
            return true;
        }

        /// <summary>
        /// Keeps the groups and items that name no skill or at least one of the given skills; a
        /// group left without items is dropped. Applying again starts from all groups as read.
        /// </summary>
        public void ApplySkills(string[] skills)
        {
            if (skills == null)
                throw new ArgumentNullException(nameof(skills));

            _groups = AllGroups
                .Where(g => g.IsGrantedBy(skills))
                .Select(g => new Group(g.DisplayName, g.Skills, g.GroupItems.Where(i => i.IsGrantedBy(skills))))
                .Where(g => g.GroupItems.Any())
                .ToList();
        }
    }

    /// <summary>
    /// A connector info with its named parameters.
    /// </summary>
    public class ConnectorInfo : IConnectorInfo
    {
        public string Type { get; set; }

        public IDictionary<string, string> Parameters { get; } = new Dictionary<string, string>();

        public bool HasParameter(string name)
        {
            return Parameters.ContainsKey(name);
        }

        public string GetParameter(string name)
        {
            // The indexer throws KeyNotFoundException for a parameter that is not given.
            return Parameters[name];
        }
    }

    public class SupportedModel : ISupportedModel
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A menu group and the skills that grant it (none: granted to everyone).
    /// </summary>
    public class Group : IGroup
    {
        public Group(string displayName, IEnumerable<string> skills, IEnumerable<Item> items)
        {
            DisplayName = displayName;
            Skills = skills.ToList();
            GroupItems = items.ToList();
        }

        public string DisplayName { get; }

        public IList<string> Skills { get; }

        public IList<Item> GroupItems { get; }

        public IEnumerable<IItem> Items => GroupItems;

        internal bool IsGrantedBy(string[] skills)
        {
            return !Skills.Any() || Skills.Any(skills.Contains);
        }
    }

    /// <summary>
    /// A menu item and the skills that grant it (none: granted to everyone).
    /// </summary>
    public class Item : IItem
    {
        public string Class { get; set; }

        public string Type { get; set; }

        public string DisplayName { get; set; }

        public IList<string> Skills { get; } = new List<string>();

        internal bool IsGrantedBy(string[] skills)
        {
            return !Skills.Any() || Skills.Any(skills.Contains);
        }
    }

    public class ToolInfo : IToolInfo
    {
        public string Type { get; set; }

        public string DisplayName { get; set; }
    }
}
