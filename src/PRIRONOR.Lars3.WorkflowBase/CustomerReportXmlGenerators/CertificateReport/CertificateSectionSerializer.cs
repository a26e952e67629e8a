using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;

namespace PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport
{
    /// <summary>
    /// Writes a report section as a Section element with a Label and a Key attribute: the label and
    /// key stored with the section, else its title and id. Its tables and texts are nested inside.
    /// </summary>
    public class CertificateSectionSerializer : XMLSerializer
    {
        protected override string getElementName(ICustomerReportItem customerReportItem)
        {
            return "Section";
        }

        protected override string getAttributeListClassElement(ICustomerReportItem customerReportItem, bool inclAttributeType)
        {
            var metaData = customerReportItem.getMetaData();
            string label = metaData.ContainsKey("Label") ? customerReportItem.getMetaDataValue("Label") : customerReportItem.getTitle();
            string key = metaData.ContainsKey("Key") ? customerReportItem.getMetaDataValue("Key") : customerReportItem.getItemId();
            return Attribute("Label", label) + Attribute("Key", key);
        }
    }
}
