/*
 * Maintenance workflow for cleaning whose chapters all come from the cleaning chapter factory,
 * either freshly built or rebuilt from finished results, each time as a list of exactly one
 * chapter.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class CleaningWorkflow : DefinableModulesWorkflow, ICleaningWorkflow
    {
        /// <summary>
        /// Kept with its cleaning-specific type though the same object goes to the base
        /// constructor, so the overrides can call the factory directly.
        /// </summary>
        private readonly ICleaningTestChapterFactory _testChapterFactory;

        #region Properties
        /// <summary>
        ///     Gets the title displayed in the admin tool for the maintenance flow.
        /// </summary>
        public override string Name => Text.Cleaning;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the CleaningWorkflow class.
        /// </summary>
        public CleaningWorkflow(ICleaningTestChapterFactory testChapterFactory)
        : base(testChapterFactory)
        {
            _testChapterFactory = testChapterFactory;
        }
        #endregion

        protected override List<Chapter> CreateChapters()
        {
            // default(TestChapterType) passes the enum's zero value; CleaningTestChapterFactory
            // builds the same fixed chapter whatever type it gets.
            return new List<Chapter>
            {
                _testChapterFactory.CreateTestChapter(default(TestChapterType))
            };
        }

        protected override List<Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            // With CleaningTestChapterFactory, only activities whose key has a stored result
            // appear in this chapter.
            return new List<Chapter>
            {
                _testChapterFactory.CreateTestChapter(finishedResults)
            };
        }
    }
}
