using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport
{
  /// <summary>
  /// The tests a certificate report runs after the next steps were defined (the as-left state of
  /// the device).
  /// </summary>
  public interface ICertificateAsLeftTestBaseWorkflow : IWorkflow
  {
  }
}
