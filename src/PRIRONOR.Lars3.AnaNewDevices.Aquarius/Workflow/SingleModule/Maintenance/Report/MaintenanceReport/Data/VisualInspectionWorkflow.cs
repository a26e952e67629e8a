using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data
{
   /// <summary>
   /// 	This is the workflow that have logic for preparing a Result tests
   /// 	id: VisualInspectionWorkflow
   /// </summary>
   public class VisualInspectionWorkflow : DefinableModulesWorkflow, ISingleModuleVisualInspectionWorkflow
   {
        /// <summary>
        /// Held separately from the base class so both CreateChapters overloads can call the
        /// factory's public chapter builders.
        /// </summary>
        private readonly ISingleModuleVisualInspectionTestChapterFactory _testChapterFactory;

        /// <summary>
        /// The displayName of this workflow
        /// </summary>
        public override string Name
        {
            /// <summary>
            /// Gets the workflow displayName
            /// </summary>
            get { return AquariusText.VisualInspectionTitle; }
        }

        /// <summary>
        /// Activity implementation that will trigger visual test chapter creator
        /// </summary>
        /// <param name="testChapterFactory">The test chapter factory to use</param>
        public VisualInspectionWorkflow(ISingleModuleVisualInspectionTestChapterFactory testChapterFactory) : base (testChapterFactory)
        {
            _testChapterFactory = testChapterFactory;
        }

        /// <summary>
        /// Creates chapter list
        /// </summary>
        protected override List<Chapter> CreateChapters()
        {
            // Gives a single chapter built from the fixed four-module list, not from the defined
            // modules.
            return new List<Chapter>
            {
                _testChapterFactory.CreateTestChapter(TestChapterType.EmptyChapter)
            };
        }

        /// <summary>
        /// Creates chapters for the final report
        /// </summary>
        /// <param name="finishedResults">Loaded pro results</param>
        protected override List<Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            // The report gets exactly one chapter; which items it contains depends only on which
            // result keys are present in finishedResults.
            return new List<Chapter>
            {
                _testChapterFactory.CreateTestChapter(finishedResults)
            };
        }

    }
}
