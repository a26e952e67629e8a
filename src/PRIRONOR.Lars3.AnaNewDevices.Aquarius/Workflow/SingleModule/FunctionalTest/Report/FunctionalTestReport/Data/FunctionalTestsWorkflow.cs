/*
 * Provides the functional-tests workflow for the single-module report. It takes the chapter
 * factory through IFunctionalTestsTestChapterFactory and passes it to FunctionalTestsBaseWorkflow,
 * adding no members of its own.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.FunctionalTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.Workflows;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.FunctionalTestReport.Data
{
    public class FunctionalTestsWorkflow : FunctionalTestsBaseWorkflow, IFunctionalTestsWorkflow
    {
        public FunctionalTestsWorkflow(IFunctionalTestsTestChapterFactory testChapterFactory)
            : base(testChapterFactory)
        {
        }
    }
}
