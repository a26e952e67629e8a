using System;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportExtendedItems
{
    /// <summary>
    /// Report item written as an XML element of its own name; its attributes are its metadata,
    /// starting with Label and Key where given.
    /// </summary>
    [Serializable]
    public class NamedXmlElement : CustomerReportItem
    {
        private readonly string m_ElementName;

        public NamedXmlElement(string elementName) : base("")
        {
            NOTNULL(ref elementName);
            m_ElementName = elementName;
        }

        public NamedXmlElement(string elementName, string attrLabelValue) : this(elementName)
        {
            NOTNULL(ref attrLabelValue);
            addMetaData("Label", attrLabelValue);
        }

        public NamedXmlElement(string elementName, string attrLabelValue, string attrKeyValue) : this(elementName, attrLabelValue)
        {
            NOTNULL(ref attrKeyValue);
            addMetaData("Key", attrKeyValue);
        }

        public string ElementName
        {
            get { return m_ElementName; }
        }

        /// <summary>
        /// The element name, by which the generator picks the serializer.
        /// </summary>
        public override string getClassName()
        {
            return m_ElementName;
        }

        /// <summary>
        /// Attribute values are never null: null becomes "".
        /// </summary>
        protected static void NOTNULL(ref string value)
        {
            if (value == null)
            {
                value = "";
            }
        }
    }
}
