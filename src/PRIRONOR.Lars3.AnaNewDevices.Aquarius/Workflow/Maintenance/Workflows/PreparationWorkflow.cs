using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// Workflow for the preparation step, always made of a single chapter from the preparation
    /// factory.
    /// </summary>
    public class PreparationWorkflow : AquariusBaseWorkflow,
        IPreparationWorkflow
    {
        private readonly IPreparationTestChapterFactory _testChapterFactory;

        public override string Name
        {
            get { return AquariusText.PreparationWorkflowTitle; }
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        public PreparationWorkflow(IPreparationTestChapterFactory testChapterFactory)
            : base(testChapterFactory)
        {
            // Stored with its specific type so both CreateChapters overloads can call the
            // preparation factory.
            _testChapterFactory = testChapterFactory;
        }

        /// <summary>
        /// Creates all chapters for preparation for new device-workflow
        /// </summary>
        /// <returns>List of chapters</returns>
        protected override List<Chapter> CreateChapters()
        {
            // A new job gets one fresh preparation chapter.
            return new List<Chapter>
                       {
                           _testChapterFactory.CreateTestChapter(WorkflowBase.Workflow.TestChapterType.New)
                       };
        }

        /// <summary>
        /// Creates all chapters for preparation for calibration-certificate for the customer
        /// </summary>
        /// <param name="finishedResults">All finished test results</param>
        /// <returns>List of chapters</returns>
        protected override List<Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            // The certificate gets one chapter built from the finished results.
            return new List<Chapter>
                       {
                           _testChapterFactory.CreateTestChapter(finishedResults)
                       };
        }
    }
}
