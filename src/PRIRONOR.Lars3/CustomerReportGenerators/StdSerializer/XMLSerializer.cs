using System;
using System.IO;
using System.Text;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer
{
    /// <summary>
    /// Writes a report item as an XML element named by its class name, with its id, title, value,
    /// value type and metadata as attributes, and its children nested inside. Values are written as
    /// they are: text that needs escaping is escaped by whoever puts it into the report.
    /// </summary>
    [Serializable]
    public class XMLSerializer : IReportItemSerializer
    {
        public virtual bool serialize(ICustomerReportItem customerReportItem, string Prefix, string Postfix, ref StreamWriter ioStream)
        {
            if (customerReportItem == null)
            {
                return false;
            }

            string elementName = getElementName(customerReportItem);
            string start = Prefix + "<" + elementName + getAttributeListClassElement(customerReportItem, true);
            if (!customerReportItem.hasChildren())
            {
                ioStream.WriteLine(start + " />" + Postfix);
                return true;
            }

            ioStream.WriteLine(start + ">" + Postfix);
            bool result = true;
            for (int i = 0; i < customerReportItem.getNoOfChildren(); i++)
            {
                result &= customerReportItem.getChild(i).serialize(Prefix + getTabulatorString(), Postfix, ref ioStream);
            }
            ioStream.WriteLine(Prefix + "</" + elementName + ">" + Postfix);
            return result;
        }

        public string getTabulatorString()
        {
            return "  ";
        }

        public string getErrorString(ICustomerReportItem customerReportItem)
        {
            return "<!-- " + GetType().Name + " can not write " + (customerReportItem?.getClassName() ?? "null") + " -->";
        }

        protected virtual string getElementName(ICustomerReportItem customerReportItem)
        {
            return customerReportItem.getClassName();
        }

        /// <summary>
        /// The attributes of the element; the value type is written only when asked for.
        /// </summary>
        protected virtual string getAttributeListClassElement(ICustomerReportItem customerReportItem, bool inclAttributeType)
        {
            var attributes = new StringBuilder();
            if (customerReportItem.getItemId().Length > 0)
            {
                attributes.Append(Attribute("Id", customerReportItem.getItemId()));
            }
            if (customerReportItem.hasTitle())
            {
                attributes.Append(Attribute("Title", customerReportItem.getTitle()));
            }
            if (customerReportItem.hasValue())
            {
                attributes.Append(Attribute("Value", customerReportItem.getValue()));
            }
            if (inclAttributeType && customerReportItem.getValueType() != EValueType.Empty)
            {
                attributes.Append(Attribute("ValueType", customerReportItem.getValueTypeAsString()));
            }
            attributes.Append(getMetaDataAttributeString(customerReportItem));
            return attributes.ToString();
        }

        protected static string getMetaDataAttributeString(ICustomerReportItem customerReportItem)
        {
            var attributes = new StringBuilder();
            foreach (var entry in customerReportItem.getMetaData())
            {
                attributes.Append(Attribute(entry.Key, entry.Value));
            }
            return attributes.ToString();
        }

        protected static string Attribute(string name, string value)
        {
            return " " + name + "=\"" + value + "\"";
        }
    }
}
