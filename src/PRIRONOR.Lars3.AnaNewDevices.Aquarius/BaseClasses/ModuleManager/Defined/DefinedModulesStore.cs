using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Defined
{
    /// <summary>
    /// The modules the technician defined for the running report (DefineModules step), kept in a
    /// file of the certificate temp folder so that every step of the workflow reads the same
    /// definition. A definition belongs to one titrator (its serial number).
    /// </summary>
    public static class DefinedModulesStore
    {
        private static readonly object FileLock = new object();

        /// <summary>
        /// Gets the full path of the file the definition is kept in.
        /// </summary>
        public static string FullPath
        {
            get { return Path.Combine(CommonBaseConstants.CertificateTempPath, "DefinedModules.xml"); }
        }

        /// <summary>
        /// Stores the defined modules of a titrator; an earlier definition is replaced.
        /// </summary>
        /// <param name="titratorSerialNumber">The serial number of the titrator.</param>
        /// <param name="modules">The defined modules.</param>
        public static void Save(string titratorSerialNumber, IEnumerable<IModuleData> modules)
        {
            var root = new XElement("DefinedModules", new XAttribute("titrator", titratorSerialNumber ?? string.Empty),
                modules.Select(m => new XElement("Module",
                    new XAttribute("type", m.ModuleType.ToString()),
                    new XAttribute("number", m.ModuleNumber),
                    new XAttribute("name", m.Name ?? string.Empty),
                    new XAttribute("serialNumber", m.SerialNumber ?? string.Empty),
                    new XAttribute("softwareVersion", m.SoftwareVersion ?? string.Empty),
                    new XAttribute("isInDsm", m.IsInDsm))));
            lock (FileLock)
            {
                new XDocument(root).Save(FullPath);
            }
        }

        /// <summary>
        /// Reads the defined modules of a titrator.
        /// </summary>
        /// <param name="titratorSerialNumber">The serial number of the titrator.</param>
        /// <returns>The defined modules; null when nothing is defined for that titrator.</returns>
        public static List<IModuleData> Load(string titratorSerialNumber)
        {
            XDocument document;
            lock (FileLock)
            {
                if (!File.Exists(FullPath))
                {
                    return null;
                }
                document = XDocument.Load(FullPath);
            }
            var root = document.Root;
            if (root == null || (string)root.Attribute("titrator") != (titratorSerialNumber ?? string.Empty))
            {
                return null;
            }
            var result = new List<IModuleData>();
            foreach (var module in root.Elements("Module"))
            {
                ModuleType moduleType;
                if (!Enum.TryParse((string)module.Attribute("type"), out moduleType))
                {
                    continue;
                }
                result.Add(new ModuleData((string)module.Attribute("name"), (string)module.Attribute("serialNumber"), moduleType,
                    (int?)module.Attribute("number") ?? 1, (bool?)module.Attribute("isInDsm") ?? false, (string)module.Attribute("softwareVersion")));
            }
            return result;
        }

        /// <summary>
        /// Removes the definition, so the connected modules count again.
        /// </summary>
        public static void Clear()
        {
            lock (FileLock)
            {
                if (File.Exists(FullPath))
                {
                    File.Delete(FullPath);
                }
            }
        }
    }
}
