using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.Balance.IndustryBalances.Report.CertificateReport
{
    /// <summary>
    /// A chapter of the mass comparator certificate: the tests the certificate lists.
    /// </summary>
    public class CertificateChapter : Chapter
    {
    }
}
