/*
 * Certificate report contract that exposes the as-found results and a workflow control value.
 */
namespace PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport
{
  using System.Collections.Generic;

  public interface ICertificateReport
  {
    Dictionary<object, ExecutorResult> GetAsFoundResults();
    TypeOfWorkflowControl GetWorkflowControl();
  }
}
