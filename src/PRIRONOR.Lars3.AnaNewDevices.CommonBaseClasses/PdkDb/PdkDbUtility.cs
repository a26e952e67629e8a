using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb
{
    /// <summary>
    /// Reads and writes PDK database files, the format the instrument imports settings from and
    /// exports results to:
    /// <code>
    /// &lt;pdk-db&gt;
    ///   &lt;resources&gt;
    ///     &lt;record type="..."&gt;&lt;param-list&gt;...&lt;/param-list&gt;&lt;/record&gt;
    ///   &lt;/resources&gt;
    /// &lt;/pdk-db&gt;
    /// </code>
    /// </summary>
    public static class PdkDbUtility
    {
        private const string RootElementName = "pdk-db";
        private const string ResourcesElementName = "resources";

        /// <summary>
        /// Writes the records of a PDK database to a file; an existing file is replaced.
        /// </summary>
        /// <param name="pdkDb">The database.</param>
        /// <param name="fileName">The file (including path).</param>
        /// <exception cref="ArgumentNullException">pdkDb or fileName is null.</exception>
        /// <exception cref="ArgumentException">A resource is no <see cref="GenericRecord"/>.</exception>
        public static void SavePdkDb(pdkdb pdkDb, string fileName)
        {
            if (pdkDb == null)
            {
                throw new ArgumentNullException(nameof(pdkDb));
            }
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            var resources = new XElement(ResourcesElementName);
            foreach (var resource in pdkDb.resources ?? new object[0])
            {
                var record = resource as GenericRecord;
                if (record == null)
                {
                    throw new ArgumentException("Only PDK records can be stored, not " + (resource == null ? "null" : resource.GetType().Name) + ".", nameof(pdkDb));
                }
                resources.Add(record.ToElement());
            }

            new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(RootElementName, resources)).Save(fileName);
        }

        /// <summary>
        /// Reads the records of a PDK database file.
        /// </summary>
        /// <param name="fileName">The file (including path).</param>
        /// <returns>The database; its resources hold the records in file order.</returns>
        /// <exception cref="InvalidDataException">The file is no PDK database.</exception>
        /// <exception cref="InvalidOperationException">The file holds a record of an unknown type.</exception>
        public static pdkdb LoadPdkDb(string fileName)
        {
            var document = XDocument.Load(fileName);
            if (document.Root == null || document.Root.Name.LocalName != RootElementName)
            {
                throw new InvalidDataException("'" + fileName + "' is no PDK database.");
            }

            var resources = document.Root.Element(ResourcesElementName);
            var records = resources == null
                ? new object[0]
                : resources.Elements(GenericRecord.RecordElementName).Select(e => (object)GenericRecord.FromElement(e)).ToArray();
            return new pdkdb { resources = records };
        }
    }
}
