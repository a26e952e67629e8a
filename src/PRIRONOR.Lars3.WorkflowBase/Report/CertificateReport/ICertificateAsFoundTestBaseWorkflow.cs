/*
 * Workflow contract for an as-found test that is initialised asynchronously from a dictionary of
 * results keyed by object.
 */
using PRIRONOR.Lars3.Workflow;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport
{
  public interface ICertificateAsFoundTestBaseWorkflow : IWorkflow
  {
    Task InitializeAsync(Dictionary<object, ExecutorResult> finishedResults);
  }
}
