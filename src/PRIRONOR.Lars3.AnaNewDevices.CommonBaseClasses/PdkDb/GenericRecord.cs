using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb
{
    /// <summary>
    /// Base of the PDK database records. A record is written as the instrument reads it:
    /// <code>
    /// &lt;record type="LarsTitrator"&gt;
    ///   &lt;param-list&gt;
    ///     &lt;param name="snr" type="wstring"&gt;B123456789&lt;/param&gt;
    ///     ...
    /// </code>
    /// Each public read/write property of the record is one parameter, in declaration order. Enums are
    /// written as their number with the member name as reflection, nested records as a "record"
    /// parameter holding the record, arrays as a "sequence" parameter holding one entry per element.
    /// Parameters that are missing when reading keep the default of the property.
    /// </summary>
    public abstract class GenericRecord : IGenericRecord, IXmlSerializable
    {
        /// <summary>
        /// Name of the element that holds one record.
        /// </summary>
        public const string RecordElementName = "record";

        private const string ParamListElementName = "param-list";
        private const string ParamElementName = "param";

        private static readonly object TypeCacheLock = new object();
        private static Dictionary<string, Type> _recordTypes;

        #region IXmlSerializable

        /// <summary>
        /// Records carry no schema.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the parameters of this record from the element the reader is positioned on (a record
        /// element or its param-list). The element is consumed.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            var element = (XElement)XNode.ReadFrom(reader);
            ReadFromElement(element);
        }

        /// <summary>
        /// Writes the param-list of this record into the current element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            ToParamList().WriteTo(writer);
        }

        #endregion

        /// <summary>
        /// Builds the record element of this record, with its type name as attribute.
        /// </summary>
        public XElement ToElement()
        {
            return new XElement(RecordElementName, new XAttribute("type", GetType().Name), ToParamList());
        }

        /// <summary>
        /// Reads a record element into a new record of the type the element names.
        /// </summary>
        /// <param name="element">The record element.</param>
        /// <param name="expectedType">The record type used when the element names no known type; may be null.</param>
        /// <returns>The record.</returns>
        /// <exception cref="InvalidOperationException">The element names no known record type.</exception>
        public static GenericRecord FromElement(XElement element, Type expectedType = null)
        {
            var typeName = (string)element.Attribute("type");
            var type = typeName == null ? null : FindRecordType(typeName);
            if (type == null || (expectedType != null && !expectedType.IsAssignableFrom(type)))
            {
                type = expectedType;
            }
            if (type == null || type.IsAbstract)
            {
                throw new InvalidOperationException("Unknown PDK record type '" + typeName + "'.");
            }

            var record = (GenericRecord)Activator.CreateInstance(type);
            record.ReadFromElement(element);
            return record;
        }

        /// <summary>
        /// Finds the record class of a type name as it stands in the type attribute of a record.
        /// </summary>
        /// <param name="typeName">The type name, e.g. "LarsTitrator".</param>
        /// <returns>The class, or null when no loaded record class has that name.</returns>
        public static Type FindRecordType(string typeName)
        {
            lock (TypeCacheLock)
            {
                Type type;
                if (_recordTypes == null || !_recordTypes.TryGetValue(typeName, out type))
                {
                    // Assemblies loaded after the first lookup bring their record classes along.
                    _recordTypes = CollectRecordTypes();
                    _recordTypes.TryGetValue(typeName, out type);
                }
                return type;
            }
        }

        private XElement ToParamList()
        {
            var paramList = new XElement(ParamListElementName);
            foreach (var property in GetRecordProperties(GetType()))
            {
                var value = property.GetValue(this);
                if (value == null)
                {
                    continue;
                }
                var param = new XElement(ParamElementName, new XAttribute("name", property.Name));
                WriteValue(param, value);
                paramList.Add(param);
            }
            return paramList;
        }

        private void ReadFromElement(XElement element)
        {
            var paramList = element.Name.LocalName == ParamListElementName ? element : element.Element(ParamListElementName);
            if (paramList == null)
            {
                return;
            }

            var properties = GetRecordProperties(GetType()).ToDictionary(p => p.Name);
            foreach (var param in paramList.Elements(ParamElementName))
            {
                PropertyInfo property;
                var name = (string)param.Attribute("name");
                if (name == null || !properties.TryGetValue(name, out property))
                {
                    continue;
                }
                property.SetValue(this, ReadValue(param, property.PropertyType));
            }
        }

        private static IEnumerable<PropertyInfo> GetRecordProperties(Type type)
        {
            // Base class parameters first, each class in declaration order.
            var hierarchy = new List<Type>();
            for (var t = type; t != null && t != typeof(GenericRecord); t = t.BaseType)
            {
                hierarchy.Insert(0, t);
            }
            return hierarchy.SelectMany(t => t
                .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(XmlIgnoreAttribute)))
                .OrderBy(p => p.MetadataToken));
        }

        private static void WriteValue(XElement param, object value)
        {
            var type = value.GetType();
            if (value is GenericRecord record)
            {
                param.Add(new XAttribute("type", "record"), record.ToElement());
            }
            else if (type.IsArray)
            {
                param.Add(new XAttribute("type", "sequence"));
                foreach (var item in (IEnumerable)value)
                {
                    if (item is GenericRecord itemRecord)
                    {
                        param.Add(itemRecord.ToElement());
                    }
                    else if (item != null)
                    {
                        var entry = new XElement(ParamElementName);
                        WriteValue(entry, item);
                        param.Add(entry);
                    }
                }
            }
            else if (type.IsEnum)
            {
                param.Add(new XAttribute("type", "enum"), new XAttribute("subtype", type.Name),
                    new XAttribute("reflection", value.ToString()),
                    Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                param.Add(new XAttribute("type", GetDataType(type)), ToText(value));
            }
        }

        private static pdk_datatypes GetDataType(Type type)
        {
            if (type == typeof(bool)) return pdk_datatypes.boolean;
            if (type == typeof(short) || type == typeof(byte) || type == typeof(sbyte)) return pdk_datatypes.@short;
            if (type == typeof(int) || type == typeof(long) || type == typeof(ushort) || type == typeof(uint) || type == typeof(ulong)) return pdk_datatypes.@long;
            if (type == typeof(decimal) || type == typeof(double) || type == typeof(float) || type == typeof(decfloat)) return pdk_datatypes.decfloat;
            if (type == typeof(DateTime)) return pdk_datatypes.datetime;
            return pdk_datatypes.wstring;
        }

        private static string ToText(object value)
        {
            if (value is bool b) return XmlConvert.ToString(b);
            if (value is DateTime dateTime) return XmlConvert.ToString(dateTime, XmlDateTimeSerializationMode.RoundtripKind);
            if (value is IFormattable formattable) return formattable.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        private static object ReadValue(XElement param, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            var text = param.Value.Trim();

            if (typeof(GenericRecord).IsAssignableFrom(underlying))
            {
                var recordElement = param.Element(RecordElementName);
                return recordElement == null ? null : FromElement(recordElement, underlying);
            }
            if (underlying.IsArray)
            {
                var elementType = underlying.GetElementType();
                var items = new List<object>();
                foreach (var entry in param.Elements())
                {
                    items.Add(entry.Name.LocalName == RecordElementName
                        ? FromElement(entry, elementType)
                        : ReadValue(entry, elementType));
                }
                var array = Array.CreateInstance(elementType, items.Count);
                for (var i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (underlying.IsEnum)
            {
                long number;
                if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                    return Enum.ToObject(underlying, number);
                }
                var reflection = (string)param.Attribute("reflection");
                return Enum.Parse(underlying, string.IsNullOrEmpty(reflection) ? text : reflection, true);
            }
            if (underlying == typeof(string)) return param.Value;
            if (text.Length == 0) return type == underlying ? Activator.CreateInstance(type) : null;
            if (underlying == typeof(decfloat)) return decfloat.Parse(text);
            if (underlying == typeof(bool)) return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            if (underlying == typeof(DateTime)) return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            if (underlying == typeof(decimal)) return decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text, underlying, CultureInfo.InvariantCulture);
        }

        private static Dictionary<string, Type> CollectRecordTypes()
        {
            var result = new Dictionary<string, Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types.Where(t => !t.IsAbstract && typeof(GenericRecord).IsAssignableFrom(t)))
                {
                    result[type.Name] = type;
                }
            }
            return result;
        }
    }
}
