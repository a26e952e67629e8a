/*
 * Serializes a report item as a Signature XML element. getElementName gives the same element name
 * for every item. getAttributeListClassElement builds the attribute text from the item id and
 * title, and adds the captured signature only when the item is a signature item.
 */
using System;
using System.Security;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    public class AquariusSignatureSerializer : XMLSerializer
    {
        protected override string getElementName(ICustomerReportItem customerReportItem)
        {
            return "Signature";
        }


        protected override string getAttributeListClassElement(ICustomerReportItem customerReportItem, Boolean inclAttributeType)
        {
            // Id and title are escaped, so quotes or ampersands in them are written as XML entities.
            string strAttribut = " Key=\"" + SecurityElement.Escape(Convert.ToString(customerReportItem.getItemId())) + "\" Label=\"" + SecurityElement.Escape(Convert.ToString(customerReportItem.getTitle())) + "\"";
            // Items that are not ICustomerReportSignature still produce a Signature element, but
            // without a SignatureData attribute.
            if (customerReportItem is ICustomerReportSignature)
            {
                ICustomerReportSignature signatureItem = customerReportItem as ICustomerReportSignature;
                strAttribut += " SignatureData=\"" + signatureItem.SignatureValue + "\"";
            }
            return strAttribut;
        }
    }
}
