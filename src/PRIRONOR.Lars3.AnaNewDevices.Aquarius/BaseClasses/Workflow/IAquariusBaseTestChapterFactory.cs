using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    /// <summary>
    /// Builds the chapters (groups of steps) of an Aquarius workflow, from scratch or from the results of
    /// the steps already finished.
    /// </summary>
    public interface IAquariusBaseTestChapterFactory : ICertificateTestChapterFactory, IUniqueExtension
    {
    }
}
