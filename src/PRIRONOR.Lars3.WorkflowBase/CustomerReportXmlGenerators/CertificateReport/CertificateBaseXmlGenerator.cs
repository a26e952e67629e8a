using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators;

namespace PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport
{
    /// <summary>
    /// Base of the certificate report generators: the device generators pass the serializer that
    /// writes their report items.
    /// </summary>
    public class CertificateBaseXmlGenerator : XmlGenerator
    {
        public CertificateBaseXmlGenerator(string filename, ICustomerReport inReport, IReportItemSerializer inSerializer)
            : base(filename, inReport, inSerializer)
        {
        }
    }
}
