/*
 * Drives a test workflow whose chapters are revealed one at a time. Initialization puts every
 * chapter into InactiveChapters, SetToActive moves the first one into the visible Chapters, and
 * each test's Completed event re-evaluates which chapters should be visible. Finishing the last
 * visible chapter opens the next one, while an earlier chapter becoming unfinished hides every
 * chapter after it. CanFinish follows the last visible chapter, and derived classes supply the
 * chapters through the two CreateChapters overloads.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    using Balance;
    using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
    using PRIRONOR.Lars3.Workflow;
    using PRIRONOR.Lars3.WorkflowBase.Workflow.AsFoundTest;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;

    public abstract class AquariusBaseWorkflow : WorkflowBase.Workflow.AsFoundTest.AsFoundTestBaseWorkflow, IAquariusBaseWorkflow
    {
        #region Properties

        public WorkflowStatus Status { get; private set; }
        public ObservableCollection<Chapter> InactiveChapters { get; } = new ObservableCollection<Chapter>();

        #endregion

        #region Constructors

        public AquariusBaseWorkflow(PRIRONOR.Lars3.WorkflowBase.Workflow.IWorkflowTestChapterBaseFactory testChapterFactory)
            : base(testChapterFactory)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each test's Completed handler is attached before its chapter is stored, so later results
        /// reach TestCompleted; nothing is visible until SetToActive.
        /// </summary>
        public override Task InitializeAsync()
        {
            var chapters = this.CreateChapters();
            foreach (var item in chapters)
            {
                foreach (var chapter in item.Items)
                {
                    chapter.Completed += TestCompleted;
                }

                InactiveChapters.Add(item);
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// With earlier results, chapters go straight into the visible Chapters instead of
        /// InactiveChapters and CanFinish is set true at once; a null dictionary falls back to a
        /// fresh initialization.
        /// </summary>
        public virtual Task InitializeAsync(Dictionary<object, ExecutorResult> finishedResults)
        {
            if (finishedResults == null)
            {
                return this.InitializeAsync();
            }

            var chapters = this.CreateChapters(finishedResults);
            foreach (var item in chapters)
            {
                foreach (var chapter in item.Items)
                {
                    chapter.Completed += this.TestCompleted;
                }

                base.Chapters.Add(item);
            }

            this.CanFinish = true;

            return Task.FromResult(0);
        }

        protected virtual void TestCompleted(object sender, System.EventArgs e)
        {
            var workflowItem = sender as IWorkflowItem;
            if (workflowItem == null) return;

            var currentChapter = workflowItem.Chapter;
            bool canFinishChapter = this.CanChapterFinish(currentChapter);

            //Add or remove what else is needed, if all tests of chapter is found or there are now not all valid.
            var lastChapter = base.Chapters.Last();
            var inActivChapter = this.InactiveChapters.FirstOrDefault();

            // When the chapter just finished is the last visible one and an inactive chapter is
            // waiting, chapters open one by one for as long as the newest visible one is already
            // finishable. Chapters whose tests already have results can therefore open several at
            // once, and CanFinish then reflects the newest visible chapter.
            if (canFinishChapter && currentChapter == lastChapter && inActivChapter != null && !base.Chapters.Contains(inActivChapter))
            {
                //The order is important. At first are all chapter added. After this, the action CanFinish is called
                while (this.CanChapterFinish(lastChapter) && inActivChapter != null)
                {
                    this.AddNextChapter();
                    lastChapter = base.Chapters.Last();
                    inActivChapter = this.InactiveChapters.FirstOrDefault();
                }
                base.CanFinish = this.CanChapterFinish(base.Chapters.Last());
            }
            else if (!canFinishChapter && currentChapter != lastChapter && !InactiveChapters.Contains(lastChapter))
            {
                //The order is important. At first are all chapter deleted. After this, the action CanFinish is called
                while (currentChapter != lastChapter)
                {
                    // Hides chapters from the end back to the one that became unfinished. With
                    // visible [A, B, C] and A unfinished, C is removed first and then B, so
                    // InactiveChapters starts with [B, C] in their original order.
                    this.RemoveLastChapter();
                    lastChapter = base.Chapters.Last();
                }
                base.CanFinish = false;
            }
            else if (canFinishChapter && currentChapter == lastChapter && inActivChapter == null)
            {
                // Nothing is left to open, so finishing the last chapter allows the workflow to
                // finish.
                base.CanFinish = true;
            }

            // Raised after every completion, whichever branch ran or none, so listeners re-read
            // the workflow state.
            base.RaisePropertyChanged("HasUnsavedData");
            base.RaiseCompleted();
        }

        private bool CanChapterFinish(Chapter chapter)
        {
            // True only when every mandatory item is not a certificate item, is flagged mandatory,
            // and holds Passed, Failed or NotAvailable. Any other result keeps the chapter open,
            // and a chapter with no mandatory items counts as finishable.
            return chapter.MandatoryItems.All(test =>
                test.GetType() != typeof(CertificateWorkflowItem)
                && test.IsMandatory
                && (test.Result == ExecutorResult.Passed
                || test.Result == ExecutorResult.Failed
                || test.Result == ExecutorResult.NotAvailable
                || test.Result == ExecutorResult.Failed));
        }

        /// <summary>
        /// Only an Inactive workflow can be activated, and only the first inactive chapter is
        /// shown; later chapters appear through TestCompleted.
        /// </summary>
        public void SetToActive()
        {
            if (this.Status != WorkflowStatus.Inactive)
            {
                return;
            }

            this.AddNextChapter();

            this.Status = WorkflowStatus.Active;
        }

        public void SetToInactive()
        {
            if (this.Status != WorkflowStatus.Active)
            {
                return;
            }

            // The copy lets chapters be removed from Chapters during the loop. Inserting at idx
            // puts them ahead of the chapters already inactive, in their original order: visible
            // [A, B] with inactive [C] becomes inactive [A, B, C].
            var chapters = new List<Chapter>(Chapters);

            for(int idx = 0; idx < chapters.Count; idx++)
            {
                base.Chapters.Remove(chapters[idx]);
                this.InactiveChapters.Insert(idx, chapters[idx]);
            }

            this.Status = WorkflowStatus.Inactive;
        }

        protected virtual void AddNextChapter()
        {
            // Do not skip chapters
            var nextChapter = this.InactiveChapters.FirstOrDefault();
            // Only the first inactive chapter is ever taken, so chapters open in creation order;
            // the Contains check stops a visible chapter from being added twice.
            if (nextChapter != null && !base.Chapters.Contains(nextChapter))
            {
                base.Chapters.Add(nextChapter);
                this.InactiveChapters.Remove(nextChapter);
            }
        }

        private void RemoveLastChapter()
        {
            var lastChapter = base.Chapters.LastOrDefault();
            if (lastChapter != null && !InactiveChapters.Contains(lastChapter))
            {
                base.Chapters.Remove(lastChapter);
                // Inserting at the front keeps InactiveChapters in creation order while chapters
                // are removed from the end.
                this.InactiveChapters.Insert(0, lastChapter);
            }
        }

        public void SetToFinished()
        {
            this.Status = WorkflowStatus.Finished;
        }

        protected abstract List<Chapter> CreateChapters();

        protected abstract List<Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults);

        #endregion
    }
}
