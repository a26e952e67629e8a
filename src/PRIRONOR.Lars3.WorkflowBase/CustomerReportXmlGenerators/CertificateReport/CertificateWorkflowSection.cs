/*
 * Names the two certificate workflow sections, as-found and as-left.
 */
namespace PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport
{
  public enum CertificateWorkflowSection
  {
    AsFound,
    AsLeft
  }
}
