using System;
using System.Text;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer
{
    /// <summary>
    /// Writes the layout elements of a report (sections, named tables and rows, signatures, page
    /// breaks): the attributes are the item's metadata, preceded by its title and value where set.
    /// </summary>
    [Serializable]
    public class XMLProSerializer : XMLSerializer
    {
        protected override string getAttributeListClassElement(ICustomerReportItem customerReportItem, bool inclAttributeType)
        {
            var attributes = new StringBuilder();
            if (customerReportItem.hasTitle())
            {
                attributes.Append(Attribute("Title", customerReportItem.getTitle()));
            }
            if (customerReportItem.getValue().Length > 0)
            {
                attributes.Append(Attribute("Value", customerReportItem.getValue()));
            }
            attributes.Append(getMetaDataAttributeString(customerReportItem));
            return attributes.ToString();
        }
    }
}
