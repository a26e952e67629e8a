/*
 * Serializes certificate sections as the base serializer does. For report items whose metadata has
 * a NotStandard key, it appends a NotStandard attribute carrying that metadata value to the class
 * element's attribute list.
 */
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CustomerReportXmlGenerators
{
	public class OsmanthusCertificateSectionSerializer : CertificateSectionSerializer
	{
		protected override string getAttributeListClassElement
		(
			ICustomerReportItem customerReportItem,
			bool inclAttributeType
		)
		{
			var returnValue = base.getAttributeListClassElement
			(
				customerReportItem,
				inclAttributeType
			);

			if (customerReportItem.getMetaData().ContainsKey("NotStandard"))
			{
				returnValue += " NotStandard=\"" +
							   customerReportItem.getMetaDataValue
							   (
								   "NotStandard"
							   ) +
							  "\"";
			}

			return returnValue;
		}
	}
}
