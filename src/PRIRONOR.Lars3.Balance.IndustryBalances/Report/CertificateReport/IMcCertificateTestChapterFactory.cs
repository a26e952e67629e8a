using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.Balance.IndustryBalances.Report.CertificateReport
{
    /// <summary>
    /// Builds the certificate chapters of the mass comparator: the template of all its tests, or
    /// the tests already finished with their results.
    /// </summary>
    public interface IMcCertificateTestChapterFactory : ICertificateTestChapterFactory
    {
    }
}
