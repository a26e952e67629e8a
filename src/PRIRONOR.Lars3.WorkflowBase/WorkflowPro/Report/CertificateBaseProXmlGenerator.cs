using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report
{
    /// <summary>
    /// Writes the final report of a workflow pro. Items without a serializer of their own are
    /// written by the standard XML serializer.
    /// </summary>
    public class CertificateBaseProXmlGenerator : XmlGenerator
    {
        public CertificateBaseProXmlGenerator(string filename, ICustomerReport inReport)
            : base(filename, inReport, new XMLSerializer())
        {
        }
    }
}
