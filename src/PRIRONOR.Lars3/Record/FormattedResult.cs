using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace PRIRONOR.Lars3.Record
{
    /// <summary>
    /// The readable part of a record: titles, parameters and table lines in the order they were
    /// appended. It is stored as the content of the record's FormattedResult element, one element
    /// per item named after the item's type.
    /// </summary>
    public class FormattedResult
    {
        private const string ArrayItemElement = "Item";

        /// <summary>
        /// The item types a stored formatted result may hold, by element name. Listed here rather
        /// than searched in the assembly, whose other types need WPF to load.
        /// </summary>
        private static readonly Dictionary<string, Type> ItemTypes = new[]
        {
            typeof(Title), typeof(TitleWithValue),
            typeof(Parameter), typeof(Parameter2), typeof(ParameterWithFixedWidth),
            typeof(TranslatableParameter), typeof(TranslatableParameterKeyOnly),
            typeof(ModuleNameSerialNumberParameter), typeof(ChecklistParameter),
            typeof(ChecklistSingleColumnParameter), typeof(ChecklistWithAdditionalTextParameter),
            typeof(ChecklistWithAdditionalTextParameterHeader),
            typeof(MultipleValuesParameter), typeof(TranslatableMultipleValuesParameter),
            typeof(TableHeader), typeof(TableRow), typeof(TranslatableTableRow),
            typeof(TableHeader2), typeof(TableRow2), typeof(TableHeader3), typeof(TableRow3),
            typeof(TableHeaderFixedEqualWidth), typeof(TableHeaderFixedEqualWidthBigText),
            typeof(TableHeaderFixedEqualWidthBigTextWide), typeof(TableRowFixedEqualWidth),
            typeof(TableHeaderRptAba), typeof(TableRowRptAba),
            typeof(TableHeaderRptAbaComb), typeof(TableRowRptAbaComb),
            typeof(TableHeaderWeighingSettingsReport), typeof(TableRowWeighingSettingsReport),
            typeof(TableHeaderMcLinDiff), typeof(TableRowMcLinDiff),
            typeof(TableHeaderLinDiff), typeof(TableRowLinDiff)
        }.ToDictionary(type => type.Name);

        private readonly List<FormattedResultItem> _items = new List<FormattedResultItem>();

        /// <summary>
        /// The items in the order they were appended.
        /// </summary>
        public IReadOnlyList<FormattedResultItem> Items => _items;

        public void AppendTitle(Title title)
        {
            Append(title);
        }

        public void AppendTitle(TitleWithValue title)
        {
            Append(title);
        }

        public void AppendParameter(KeyValueItem parameter)
        {
            Append(parameter);
        }

        public void AppendParameters(MultipleValuesParameter parameters)
        {
            Append(parameters);
        }

        public void AppendTableHeader(TableHeaderItem header)
        {
            Append(header);
        }

        public void AppendTableRow(TableRowItem row)
        {
            Append(row);
        }

        /// <summary>
        /// Appends the items of another formatted result after the items of this one.
        /// </summary>
        public void AppendItems(FormattedResult formattedResult)
        {
            if (formattedResult == null)
                throw new ArgumentNullException(nameof(formattedResult));

            _items.AddRange(formattedResult.Items);
        }

        private void Append(FormattedResultItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            _items.Add(item);
        }

        /// <summary>
        /// Writes the items as an XML fragment: the content of a FormattedResult element.
        /// </summary>
        public string Serialize()
        {
            var builder = new StringBuilder();
            var settings = new XmlWriterSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment,
                Indent = true,
                OmitXmlDeclaration = true
            };

            using (var writer = XmlWriter.Create(builder, settings))
            {
                WriteItems(writer);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Writes one element per item to the writer, which must be placed inside the
        /// FormattedResult element.
        /// </summary>
        public void WriteItems(XmlWriter writer)
        {
            foreach (var item in _items)
            {
                writer.WriteStartElement(item.GetType().Name);

                var properties = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

                foreach (var property in properties.Where(p => p.PropertyType == typeof(string)))
                {
                    var value = (string)property.GetValue(item);
                    if (value != null)
                        writer.WriteAttributeString(property.Name, value);
                }

                foreach (var property in properties.Where(p => p.PropertyType == typeof(string[])))
                {
                    var values = (string[])property.GetValue(item);
                    if (values == null)
                        continue;

                    writer.WriteStartElement(property.Name);
                    foreach (var value in values)
                        writer.WriteElementString(ArrayItemElement, value ?? string.Empty);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads a formatted result from the content of a FormattedResult element as written by
        /// <see cref="Serialize"/>. Elements of unknown item types are skipped.
        /// </summary>
        public static FormattedResult Deserialize(string xml)
        {
            var result = new FormattedResult();
            if (string.IsNullOrWhiteSpace(xml))
                return result;

            var settings = new XmlReaderSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment,
                IgnoreWhitespace = true,
                IgnoreComments = true
            };

            using (var stringReader = new StringReader(xml))
            using (var reader = XmlReader.Create(stringReader, settings))
            {
                reader.MoveToContent();
                while (!reader.EOF)
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.Read();
                        continue;
                    }

                    Type itemType;
                    if (!ItemTypes.TryGetValue(reader.Name, out itemType))
                    {
                        reader.Skip();
                        continue;
                    }

                    result._items.Add(ReadItem(reader, itemType));
                }
            }

            return result;
        }

        private static FormattedResultItem ReadItem(XmlReader reader, Type itemType)
        {
            var item = (FormattedResultItem)Activator.CreateInstance(itemType);

            if (reader.HasAttributes)
            {
                while (reader.MoveToNextAttribute())
                {
                    var property = itemType.GetProperty(reader.Name);
                    if (property != null && property.PropertyType == typeof(string) && property.CanWrite)
                        property.SetValue(item, reader.Value);
                }
                reader.MoveToElement();
            }

            if (reader.IsEmptyElement)
            {
                reader.Read();
                return item;
            }

            // Array properties are child elements holding one Item element per value.
            reader.Read();
            while (reader.NodeType != XmlNodeType.EndElement && !reader.EOF)
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                    continue;
                }

                var property = itemType.GetProperty(reader.Name);
                if (property == null || property.PropertyType != typeof(string[]))
                {
                    reader.Skip();
                    continue;
                }

                var values = new List<string>();
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                }
                else
                {
                    reader.Read();
                    while (reader.NodeType != XmlNodeType.EndElement && !reader.EOF)
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == ArrayItemElement)
                            values.Add(reader.ReadElementContentAsString());
                        else
                            reader.Skip();
                    }
                    reader.Read();
                }

                property.SetValue(item, values.ToArray());
            }
            reader.Read();

            return item;
        }
    }
}
