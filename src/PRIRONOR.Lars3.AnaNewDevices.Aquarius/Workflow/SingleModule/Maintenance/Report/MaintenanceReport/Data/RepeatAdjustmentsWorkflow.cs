/*
 * Extends the base repeat-adjustments workflow with closing chapters and its own chapter flow. The
 * closing chapters are wear and spare parts, set/reset counters, service data, report creation and
 * a closing test. AddNextChapter moves chapters from InactiveChapters into the active Chapters and
 * keeps going past chapters that have no mandatory items. MoveChapterToInactiveChapters undoes
 * that from the end of the list. RefreshChaptersFromDefinedModules swaps the inactive counters
 * chapter for one built from the defined modules and moves the Completed handlers with it.
 * CanStartItem lets an item start only within the active chapters up to and including the last one
 * that has mandatory items.
 */
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data
{
    public class RepeatAdjustmentsWorkflow : RepeatAdjustmentsBaseWorkflow, ISingleModuleRepeatAdjustmentsWorkflow
    {
        public RepeatAdjustmentsWorkflow(IAdjustmentsTestChapterFactory adjustmentsChapterFactory,
            ISingleModuleFunctionalTestsAfterAdjustmentsTestChapterFactory testChapterFactory,
            ISingleModuleClosingStepsTestChapterFactory closingStepsChapterFactory,
            ISingleModuleSetResetCountersTestChapterFactory countersChapterFactory,
            IAquariusCustomerReportFileHandler customerReportFileHandler)
            : base(adjustmentsChapterFactory, testChapterFactory, null, customerReportFileHandler)
        {
            // Both factories are used again after construction: in CreateChapters, and the
            // counters factory also in RefreshChaptersFromDefinedModules.
            _closingStepsChapterFactory = closingStepsChapterFactory;
            _countersChapterFactory = countersChapterFactory;
        }
        private readonly ISingleModuleClosingStepsTestChapterFactory _closingStepsChapterFactory;
        private readonly ISingleModuleSetResetCountersTestChapterFactory _countersChapterFactory;

        protected override List<Chapter> CreateChapters()
        {
            // The closing chapters are appended after the base chapters in the order listed here.
            var chapters = base.CreateChapters();
            chapters.AddRange(new List<Chapter>
            {
                _closingStepsChapterFactory.CreateWearAndSparePartsChapter(),
                _countersChapterFactory.CreateTestChapter(TestChapterType.Full),
                _closingStepsChapterFactory.CreateServiceDataChapter(),
                _closingStepsChapterFactory.CreateCreateReportChapter(),
                _closingStepsChapterFactory.CreateTestChapter(TestChapterType.Full)
            });
            return chapters;
        }

        protected override void AddNextChapter()
        {
            bool nextChapter = true;
            do
            {
                nextChapter = true;
                // When InactiveChapters is empty, or its first chapter is already active,
                // nextChapter stays true and the loop ends without changing either list.
                var chapter = InactiveChapters.FirstOrDefault();
                if (chapter != null && !Chapters.Contains(chapter))
                {
                    Chapters.Add(chapter);
                    InactiveChapters.Remove(chapter);

                    // If the chapter has no mandatory items, add the following chapter as well.
                    nextChapter = chapter.MandatoryItems.Count > 0;
                }
            } while (!nextChapter);
        }

        /// <summary>
        /// Only an inactive chapter whose Name equals the new counters chapter's name is replaced;
        /// an active chapter with that name is left as it is.
        /// </summary>
        public override async Task RefreshChaptersFromDefinedModules(CancellationToken cancellationToken)
        {
            var chapter = await _countersChapterFactory.CreateTestChapterFromDefinedModules(cancellationToken);

            for (var i = 0; i < InactiveChapters.Count; i++)
            {
                if (InactiveChapters[i].Name == chapter.Name)
                {
                    // The old items are unsubscribed from TestCompleted before the chapter is
                    // dropped, so a discarded item cannot still report completion.
                    foreach (ICompletable completable in InactiveChapters[i].Items)
                        completable.Completed -= TestCompleted;
                    InactiveChapters.RemoveAt(i);
                    // If no counters module is defined, the new chapter is empty and the counters
                    // chapter is removed rather than replaced.
                    if (chapter.Items.Count > 0)
                    {
                        InactiveChapters.Insert(i, chapter);
                        foreach (ICompletable completable in chapter.Items)
                            completable.Completed += TestCompleted;
                    }
                }
            }

            await base.RefreshChaptersFromDefinedModules(cancellationToken);
        }

        protected override void MoveChapterToInactiveChapters(Chapter chapterToRemove)
        {
            // Chapters are taken from the end and each is inserted at the front of
            // InactiveChapters, so their order is kept. With Chapters [A, B, C] and
            // chapterToRemove B, C and then B are moved, A stays, and InactiveChapters starts with
            // [B, C]. If chapterToRemove is not active, nothing moves.
            foreach (var chapter in Chapters.Reverse())
            {
                if (!Chapters.Contains(chapterToRemove))
                    break;

                Chapters.Remove(chapter);
                InactiveChapters.Insert(0, chapter);
            }
        }

        public override bool CanStartItem(IWorkflowItem item)
        {
            int numberOfMandatoryChapters = 0;
            // With active chapters A and B both having mandatory items, followed by C with none,
            // items in B or C can start. For an item in A the count reaches 2 at A before the
            // Contains check, so A is closed and false is returned.
            foreach (var chapter in Chapters.Reverse())
            {
                if (chapter.MandatoryItems.Count > 0)
                {
                    numberOfMandatoryChapters++;
                }

                if (numberOfMandatoryChapters > 1)
                {
                    item.Chapter.IsOpen = false;
                    return false;
                }

                if (chapter.Items.Contains(item))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
