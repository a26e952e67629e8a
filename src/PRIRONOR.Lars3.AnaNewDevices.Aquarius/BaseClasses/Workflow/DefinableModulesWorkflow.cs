/*
 * Lets a workflow rebuild one of its chapters that is not yet shown from the currently defined
 * modules. RefreshChaptersFromDefinedModules asks the chapter factory for a fresh chapter and
 * swaps it in, at the same position, for any inactive chapter with the same name. Visible chapters
 * are not touched.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    using System.Threading;
    using System.Threading.Tasks;

    using PRIRONOR.Lars3.Workflow;
    using System;

    public abstract class DefinableModulesWorkflow : AquariusBaseWorkflow, IDefinableModulesWorkflow
    {
        private readonly IDefinableModulesTestChapterFactory _testChapterFactory;

        public DefinableModulesWorkflow(IDefinableModulesTestChapterFactory testChapterFactory)
            : base(testChapterFactory)
        {
            this._testChapterFactory = testChapterFactory;
        }

        public virtual async Task RefreshChaptersFromDefinedModules(CancellationToken cancellationToken)
        {
            var chapterFromDefinedModules = await _testChapterFactory.CreateTestChapterFromDefinedModules(cancellationToken);

            // Find chapter...
            for (int i = 0; i < InactiveChapters.Count; i++)
            {
                if (InactiveChapters[i].Name == chapterFromDefinedModules.Name)
                {
                    // ...detach events of the tests
                    foreach (var item in InactiveChapters[i].Items)
                    {
                        // Handlers move from the old tests to the new ones, so only the
                        // replacement chapter's results drive TestCompleted. Without the detach, a
                        // discarded test that completed would still call TestCompleted.
                        item.Completed -= TestCompleted;
                    }

                    // ...remove and add chapter
                    InactiveChapters.RemoveAt(i);
                    InactiveChapters.Insert(i, chapterFromDefinedModules);

                    // ...attach events of the tests
                    foreach (var item in chapterFromDefinedModules.Items)
                    {
                        item.Completed += TestCompleted;
                    }
                }
            }
        }
    }
}
