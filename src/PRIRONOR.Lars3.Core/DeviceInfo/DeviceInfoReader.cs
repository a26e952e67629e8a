using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PRIRONOR.Lars3.DeviceInfo;

namespace PRIRONOR.Lars3.Core.DeviceInfo
{
    /// <summary>
    /// Reads the device-info files (*.xml) of a folder, in file name order. A file holds one
    /// DeviceInfo element or a DeviceInfos element with several:
    /// <code>
    /// &lt;DeviceInfo Name="..."&gt;
    ///   &lt;Connector Type="Full.Connector.Type"&gt;&lt;Parameter Name="VID" Value="0403" /&gt;&lt;/Connector&gt;
    ///   &lt;Parameter Name="..." Value="..." /&gt;  (a parameter of the device family, see TryReadParameter)
    ///   &lt;Model Name="..." /&gt;
    ///   &lt;Extension Namespace="Full.Namespace" /&gt;  (or "Full.Namespace.*" with the namespaces below)
    ///   &lt;DefaultItem Class="Activity" Type="Full.Activity.Type" DisplayName="Key" /&gt;
    ///   &lt;Group DisplayName="Key" Skills="..."&gt;
    ///     &lt;Item Class="Activity|Executable" Type="Full.Type" DisplayName="Key" Skills="..." /&gt;
    ///   &lt;/Group&gt;
    ///   &lt;Item Class="..." Type="..." DisplayName="..." /&gt;  (ungrouped)
    ///   &lt;Tool Type="Full.Tool.Type" DisplayName="Key" /&gt;
    /// &lt;/DeviceInfo&gt;
    /// </code>
    /// Skills are DSM skill ids separated by commas or blanks.
    /// </summary>
    public class DeviceInfoReader
    {
        private readonly List<IDeviceInfo> _deviceInfos = new List<IDeviceInfo>();

        public IEnumerable<IDeviceInfo> DeviceInfos => _deviceInfos;

        /// <summary>
        /// Adds the device infos of every file in the folder and returns this reader.
        /// </summary>
        public DeviceInfoReader Read(string path)
        {
            foreach (var file in Directory.GetFiles(path, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
            {
                var root = XDocument.Load(file).Root;
                var elements = root.Name.LocalName == "DeviceInfos" ? root.Elements("DeviceInfo") : new[] { root };
                foreach (var element in elements)
                {
                    _deviceInfos.Add(ReadDeviceInfo(element));
                }
            }
            return this;
        }

        private static DeviceInfo ReadDeviceInfo(XElement element)
        {
            var deviceInfo = new DeviceInfo { Name = (string)element.Attribute("Name") };

            foreach (var connector in element.Elements("Connector"))
            {
                var connectorInfo = new ConnectorInfo { Type = (string)connector.Attribute("Type") };
                foreach (var parameter in connector.Elements("Parameter"))
                {
                    connectorInfo.Parameters[(string)parameter.Attribute("Name")] = (string)parameter.Attribute("Value");
                }
                deviceInfo.Connectors.Add(connectorInfo);
            }

            foreach (var parameter in element.Elements("Parameter"))
            {
                deviceInfo.Parameters[(string)parameter.Attribute("Name")] = (string)parameter.Attribute("Value");
            }

            foreach (var model in element.Elements("Model"))
            {
                deviceInfo.Models.Add(new SupportedModel { Name = (string)model.Attribute("Name") });
            }

            foreach (var extension in element.Elements("Extension"))
            {
                deviceInfo.Extensions.Add((string)extension.Attribute("Namespace"));
            }

            var defaultItem = element.Element("DefaultItem");
            if (defaultItem != null)
            {
                deviceInfo.Default = ReadItem(defaultItem);
            }

            foreach (var group in element.Elements("Group"))
            {
                deviceInfo.AllGroups.Add(new Group((string)group.Attribute("DisplayName"), ReadSkills(group), group.Elements("Item").Select(ReadItem)));
            }

            foreach (var item in element.Elements("Item"))
            {
                deviceInfo.Items.Add(ReadItem(item));
            }

            foreach (var tool in element.Elements("Tool"))
            {
                deviceInfo.Tools.Add(new ToolInfo { Type = (string)tool.Attribute("Type"), DisplayName = (string)tool.Attribute("DisplayName") });
            }

            return deviceInfo;
        }

        private static Item ReadItem(XElement element)
        {
            var item = new Item
            {
                Class = (string)element.Attribute("Class"),
                Type = (string)element.Attribute("Type"),
                DisplayName = (string)element.Attribute("DisplayName")
            };
            foreach (var skill in ReadSkills(element))
            {
                item.Skills.Add(skill);
            }
            return item;
        }

        private static IEnumerable<string> ReadSkills(XElement element)
        {
            return ((string)element.Attribute("Skills") ?? "").Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
