/*
 * Defines the single-module functional tests as-left workflow, whose report chapters all come from
 * the injected as-left chapter factory.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data
{
    public class FunctionalTestsAsLeftWorkflow : DefinableModulesWorkflow, ISingleModuleFunctionalTestsAsLeftWorkflow
    {
        /// <summary>
        /// Same instance given to the base constructor, kept here under the single-module interface
        /// so both chapter overrides can call its overloads.
        /// </summary>
        private readonly ISingleModuleFunctionalTestsAsLeftTestChapterFactory _testChapterFactory;

        public override string Name
        {
            get { return AquariusText.FunctionalTestsTitle; }
        }

        public FunctionalTestsAsLeftWorkflow(ISingleModuleFunctionalTestsAsLeftTestChapterFactory testChapterFactory) : base(testChapterFactory)
        {
            _testChapterFactory = testChapterFactory;
        }

        /// <summary>
        /// One-element list holding the factory's chapter for the Normal type.
        /// </summary>
        protected override List<Chapter> CreateChapters()
        {
            return new List<Chapter>() { _testChapterFactory.CreateTestChapter(TestChapterType.Normal) };
        }

        /// <summary>
        /// One chapter built from the finished results; with the factory shown above, only tests
        /// whose as-left keys appear in the dictionary get an item.
        /// </summary>
        protected override List<Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            return new List<Chapter>() { _testChapterFactory.CreateTestChapter(finishedResults) };
        }
    }
}
