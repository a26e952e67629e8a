using System;
using System.Collections.Generic;
using System.Xml;

namespace PRIRONOR.Lars3.Record
{
    /// <summary>
    /// A node of a record: an identifier, key/value entries in the order they were added and
    /// named parts below it. A record and each of its named parts are nodes.
    /// </summary>
    public abstract class RecordNode
    {
        private readonly List<KeyValuePair<string, string>> _values = new List<KeyValuePair<string, string>>();
        private readonly List<NamedRecordPart> _parts = new List<NamedRecordPart>();

        /// <summary>
        /// Names the node; a record passes its type here, a part its name.
        /// </summary>
        public string Identifier { get; }

        public IReadOnlyList<KeyValuePair<string, string>> Values => _values;

        public IReadOnlyList<NamedRecordPart> Parts => _parts;

        protected RecordNode(string identifier)
        {
            Identifier = identifier;
        }

        public void AddValue(string key, string value)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            _values.Add(new KeyValuePair<string, string>(key, value));
        }

        public void AddPart(NamedRecordPart part)
        {
            if (part == null)
                throw new ArgumentNullException(nameof(part));

            _parts.Add(part);
        }

        /// <summary>
        /// Writes the entries as Value elements and the parts as Part elements.
        /// </summary>
        public void WriteContent(XmlWriter writer)
        {
            foreach (var value in _values)
            {
                writer.WriteStartElement("Value");
                writer.WriteAttributeString("Key", value.Key);
                writer.WriteString(value.Value ?? string.Empty);
                writer.WriteEndElement();
            }

            foreach (var part in _parts)
            {
                writer.WriteStartElement("Part");
                writer.WriteAttributeString("Name", part.Name ?? string.Empty);
                part.WriteContent(writer);
                writer.WriteEndElement();
            }
        }
    }
}
