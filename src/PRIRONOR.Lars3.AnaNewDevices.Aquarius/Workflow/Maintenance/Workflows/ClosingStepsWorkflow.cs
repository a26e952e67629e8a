/*
 * Defines the closing-steps maintenance workflow, a fixed sequence of five chapters. The sequence
 * is wear and spare parts, set/reset counters, service data, report creation and a final full test
 * chapter. Two factories build the chapters: the closing-steps factory builds four and the
 * counters factory builds the set/reset chapter. AddNextChapter advances past chapters that have
 * no mandatory items and closes finished chapters when only one inactive chapter remains.
 * RefreshChaptersFromDefinedModules can swap the pending set/reset chapter for one rebuilt from
 * the defined modules, moving the TestCompleted subscriptions with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class ClosingStepsWorkflow : AquariusBaseWorkflow, IClosingStepsWorkflow
    {
        private readonly IClosingStepsTestChapterFactory _testChapterFactory;
        /// <summary>
        /// Builds the set/reset counters chapter, both in the initial list and again in
        /// RefreshChaptersFromDefinedModules.
        /// </summary>
        private readonly ISetResetCountersTestChapterFactory _countersChapterFactory;

        public override string Name
        {
            get { return Properties.AquariusText.ClosingStepsWorkflowTitle; }
        }

        public ClosingStepsWorkflow(IClosingStepsTestChapterFactory testChapterFactory, ISetResetCountersTestChapterFactory countersChapterFactory)
            : base(testChapterFactory)
        {
            _testChapterFactory = testChapterFactory;
            _countersChapterFactory = countersChapterFactory;
        }

        /// <summary>
        /// List order is the order in which chapters are offered, so the report chapter comes after
        /// service data and before the final full test chapter.
        /// </summary>
        protected override List<Lars3.Workflow.Chapter> CreateChapters()
        {
            return new List<Lars3.Workflow.Chapter>
            {
                _testChapterFactory.CreateWearAndSparePartsChapter(),
                _countersChapterFactory.CreateTestChapter(TestChapterType.Full),
                _testChapterFactory.CreateServiceDataChapter(),
                _testChapterFactory.CreateCreateReportChapter(),
                _testChapterFactory.CreateTestChapter(TestChapterType.Full)
            };
        }

        /// <summary>
        /// A workflow rebuilt from earlier results holds only the chapter the closing-steps factory
        /// restores from finishedResults; the other four chapters are not recreated.
        /// </summary>
        protected override List<Lars3.Workflow.Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            return new List<Lars3.Workflow.Chapter> {_testChapterFactory.CreateTestChapter(finishedResults)};
        }

        protected override void AddNextChapter()
        {
            // With one inactive chapter left, the previous chapters are closed and dropped from
            // Chapters before the last one is added.
            if (InactiveChapters.Count == 1)
            {
                // Closing happens only if at least one chapter with mandatory items ended Passed
                // or NotAvailable.
                var lastChapterFinished = Chapters.Any(chapter => chapter.MandatoryItems.Count > 0 && (chapter.Result == ExecutorResult.Passed || chapter.Result == ExecutorResult.NotAvailable));
                if (lastChapterFinished)
                {
                    foreach (var chapter in Chapters)
                    {
                        // A chapter with no mandatory items, or with a Passed or NotAvailable
                        // result, is closed; a mandatory chapter with any other result stays open.
                        if (chapter.MandatoryItems.Count < 1 || chapter.Result == ExecutorResult.Passed || chapter.Result == ExecutorResult.NotAvailable)
                        {
                            chapter.IsOpen = false;
                        }
                    }
                }
                // Clears Chapters even when nothing was closed.
                Chapters.Clear();
            }

            bool isMandatoryChapter;

            // Keeps calling base.AddNextChapter until the chapter at the head of InactiveChapters
            // had mandatory items. Chapters without any are passed over in the same call.
            // InactiveChapters must be non-empty on each pass, because First() throws on an empty
            // sequence.
            do
            {
                isMandatoryChapter = InactiveChapters.First().MandatoryItems.Count > 0;
                base.AddNextChapter();
            } while (!isMandatoryChapter);
        }


        /// <summary>
        /// Only inactive chapters are replaced, so a set/reset chapter that has already started
        /// keeps its original items.
        /// </summary>
        public async Task RefreshChaptersFromDefinedModules(CancellationToken cancellationToken)
        {
            var updatedSetResetChapter = await _countersChapterFactory.CreateTestChapterFromDefinedModules(cancellationToken);
            // Every inactive chapter whose Name matches is replaced at the same index, which keeps
            // its position in the sequence.
            for (var i = 0; i < InactiveChapters.Count; i++)
            {
                if (InactiveChapters[i].Name == updatedSetResetChapter.Name)
                {
                    // Detaches TestCompleted from the old items so they no longer report to this
                    // workflow once they are removed.
                    foreach (var item in InactiveChapters[i].Items)
                    {
                        item.Completed -= TestCompleted;
                    }

                    InactiveChapters.RemoveAt(i);
                    InactiveChapters.Insert(i, updatedSetResetChapter);

                    // Attaches TestCompleted to the new items so their completion is handled like
                    // that of the chapters built at start.
                    foreach (var item in updatedSetResetChapter.Items)
                    {
                        item.Completed += TestCompleted;
                    }
                }
            }
        }
    }
}
