/*
 * Defines the visual inspection workflow as a single chapter from the visual-inspection chapter
 * factory. A fresh build asks for a NoSetup chapter, while the overload given finished results
 * rebuilds it from those stored results. The factory goes to the DefinableModulesWorkflow base and
 * is also kept here for both overrides.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class VisualInspectionWorkflow : DefinableModulesWorkflow, IVisualInspectionWorkflow
    {
        private readonly IVisualInspectionTestChapterFactory _testChapterFactory;
        public override string Name => AquariusText.VisualInspectionTitle;

        public VisualInspectionWorkflow(IVisualInspectionTestChapterFactory testChapterFactory) : base(testChapterFactory)
        {
            _testChapterFactory = testChapterFactory;
        }

        /// <summary>
        /// The factory's current overload ignores the chapter type, so NoSetup yields the same five
        /// checks as any other value.
        /// </summary>
        protected override List<Chapter> CreateChapters()
        {
            return new List<Chapter>
            {
                _testChapterFactory.CreateTestChapter(TestChapterType.NoSetup)
            };
        }

        /// <summary>
        /// Results for checks absent from the dictionary produce no item, so the rebuilt chapter
        /// can be shorter than a fresh one.
        /// </summary>
        protected override List<Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            return new List<Chapter>
            {
                _testChapterFactory.CreateTestChapter(finishedResults)
            };
        }
    }
}
