namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using BaseClasses.Workflow;
    using Lars3.Workflow;
    using Properties;
    using WorkflowBase.Workflow;
    using Workflow;

    /// <summary>
    /// This workflow is defined as a functional test as found. Its chapters are defined by the factory <see cref="IFunctionalTestsAsFoundTestChapterFactory"/>
    /// </summary>
    public class FunctionalTestsAsFoundWorkflow : AquariusBaseWorkflow, IFunctionalTestsAsFoundWorkflow
    {
        /// <summary>
        /// Test chapter factory
        /// </summary>
        private readonly IFunctionalTestsAsFoundTestChapterFactory _testChapterFactory;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public override string Name
        {
            get { return AquariusText.FunctionalTestsAsFoundWorkflowTitle; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalTestsAsFoundWorkflow" /> class.
        /// </summary>
        /// <param name="testChapterFactory">The test chapter factory.</param>
        public FunctionalTestsAsFoundWorkflow(
            IFunctionalTestsAsFoundTestChapterFactory testChapterFactory)
            : base(testChapterFactory)
        {
            // The reference is kept so chapters can later be rebuilt from finished results or from
            // the modules fitted, not only at construction.
            _testChapterFactory = testChapterFactory;
        }

        /// <summary>
        /// Creates the chapters.
        /// </summary>
        /// <returns>Created chapters</returns>
        protected override List<Chapter> CreateChapters()
        {
            // A fresh workflow always starts with one chapter of the standard repair-center type,
            // including the sensor test.
            return new List<Chapter>
            {
                _testChapterFactory.CreateTestChapter(TestChapterType.StandardRepairCenterWithSensor)
            };
        }

        /// <summary>
        /// Creates the chapters.
        /// </summary>
        /// <param name="finishedResults">The finished results.</param>
        /// <returns>Created chapters</returns>
        protected override List<Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            // One chapter is rebuilt from the stored results, so a resumed workflow shows only the
            // tests that already ran.
            return new List<Chapter>
            {
                _testChapterFactory.CreateTestChapter(finishedResults)
            };
        }

        /// <summary>
        /// Refreshes the chapters from defined modules.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task to be awaited</returns>
        public async Task RefreshChaptersFromDefinedModules(CancellationToken cancellationToken)
        {
            // The new chapter is built before any chapter is touched, so a failure or cancellation
            // here leaves the current list unchanged.
            var functionalTestChapter = await _testChapterFactory.CreateTestChapterFromDefinedModules(cancellationToken);

            for (var index = 0; index < InactiveChapters.Count; index++)
            {
                // Matching is by chapter name only; every inactive chapter with the same title is
                // replaced, and if none matches the new chapter is dropped.
                if (InactiveChapters[index].Name == functionalTestChapter.Name)
                {
                    foreach (var completable in InactiveChapters[index].Items)
                    {
                        // Handlers are detached from the old items first so their completion
                        // events no longer reach the workflow after replacement.
                        completable.Completed -= TestCompleted;
                    }

                    InactiveChapters.RemoveAt(index);
                    // Inserting at the same index keeps the chapter's position in the list.
                    InactiveChapters.Insert(index, functionalTestChapter);

                    foreach (var completable in functionalTestChapter.Items)
                    {
                        // The new items are wired to the same completion handler as the items they
                        // replace.
                        completable.Completed += TestCompleted;
                    }
                }
            }
        }
    }
}
