/*
 * Test chapter factory that extends the base factory and builds a Chapter from a dictionary of
 * results keyed by object.
 */
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport
{
  public interface ICertificateTestChapterFactory : IWorkflowTestChapterBaseFactory
  {
    Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults);
  }
}
