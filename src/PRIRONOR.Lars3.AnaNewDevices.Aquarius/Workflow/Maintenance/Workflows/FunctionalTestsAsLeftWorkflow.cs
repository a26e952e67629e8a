/*
 * Runs the functional tests "as left" as a workflow with a single test chapter, which comes from
 * the injected chapter factory. For a live run the chapter is built with TestChapterType.New, and
 * for the certificate report it is rebuilt from the finished results.
 * RefreshChaptersFromDefinedModules asks the factory, asynchronously, for a chapter that matches
 * the currently defined modules. It swaps that chapter into InactiveChapters in place of any
 * chapter with the same name. It also moves the TestCompleted subscriptions from the old items to
 * the new ones.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class FunctionalTestsAsLeftWorkflow : AquariusBaseWorkflow,
        IFunctionalTestsAsLeftWorkflow
    {
        /// <summary>
        /// The same factory is also handed to the base constructor; this copy is typed as the
        /// as-left interface so that CreateTestChapterFromDefinedModules can be reached.
        /// </summary>
        private readonly IFunctionalTestsAsLeftTestChapterFactory _testChapterFactory;

        public override string Name
        {
            get { return AquariusText.FunctionalTestsAsLeftWorkflowTitle; }
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="testChapterFactory">TestChapterFactory for full device tests as left</param>
        public FunctionalTestsAsLeftWorkflow(IFunctionalTestsAsLeftTestChapterFactory testChapterFactory)
            : base(testChapterFactory)
        {
            _testChapterFactory = testChapterFactory;
        }

        /// <summary>
        /// Creates all chapters for full device tests as left for new device-workflow
        /// </summary>
        /// <returns>List of chapters</returns>
        protected override List<PRIRONOR.Lars3.Workflow.Chapter> CreateChapters()
        {
            // The list always holds exactly one chapter, built for a new-device run.
            return new List<PRIRONOR.Lars3.Workflow.Chapter>
                       {
                           _testChapterFactory.CreateTestChapter(WorkflowBase.Workflow.TestChapterType.New)
                       };
        }

        /// <summary>
        /// Creates all chapters for full device tests as left for calibration-certificate for the customer
        /// </summary>
        /// <param name="finishedResults">All finished test results</param>
        /// <returns>List of chapters</returns>
        protected override List<PRIRONOR.Lars3.Workflow.Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            // The single chapter here is built from the finished results instead of from live
            // state.
            return new List<PRIRONOR.Lars3.Workflow.Chapter>
                       {
                           _testChapterFactory.CreateTestChapter(finishedResults)
                       };
        }

        /// <summary>
        /// If no inactive chapter has the new chapter's name, nothing changes and the newly built
        /// chapter is dropped.
        /// </summary>
        public async Task RefreshChaptersFromDefinedModules(CancellationToken cancellationToken)
        {
            var newMaintenanceChapter = await _testChapterFactory.CreateTestChapterFromDefinedModules(cancellationToken);

            for (int i = 0; i < InactiveChapters.Count; i++)
            {
                if (InactiveChapters[i].Name == newMaintenanceChapter.Name)
                {
                    // The old items are unsubscribed first, so that they can no longer call
                    // TestCompleted once they leave the list.
                    foreach (var item in InactiveChapters[i].Items)
                    {
                        item.Completed -= TestCompleted;
                    }
                    // Removing and then inserting at the same index keeps the chapter's position,
                    // so a match at index 2 is replaced at index 2.
                    InactiveChapters.RemoveAt(i);
                    InactiveChapters.Insert(i, newMaintenanceChapter);

                    foreach (var item in newMaintenanceChapter.Items)
                    {
                        // The new items are hooked to the same handler, so their completions reach
                        // the workflow just as the old ones did.
                        item.Completed += TestCompleted;
                    }
                }
            }
        }
    }
}
