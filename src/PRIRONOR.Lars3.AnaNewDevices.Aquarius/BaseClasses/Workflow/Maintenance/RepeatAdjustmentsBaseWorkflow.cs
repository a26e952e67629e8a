/*
 * Builds and extends the chapter list of a repeat-adjustments maintenance workflow. A fresh run
 * starts with an adjustments chapter and, when a next-steps factory is given, a next-steps
 * chapter; a run rebuilt from finished results groups the result keys by their trailing round
 * number into one set of chapters per round. While the workflow runs, TestCompleted reacts to
 * finished items: a passed adjustment item adds a follow-up functional test item or chapter, and a
 * passed define-next-steps item whose report asks for a repeat closes all chapters and appends a
 * new adjustments chapter and a new next-steps chapter. CanStartItem then limits starting to the
 * newest chapters, and every chapter is created through the injected factories.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance
{
    /// <summary>
    /// Base class for RepeatAdjustmentsWorkflow.
    /// </summary>
    public abstract class RepeatAdjustmentsBaseWorkflow : DefinableModulesWorkflow, IRepeatAdjustmentsBaseWorkflow,
        ICertificateAsFoundTestBaseWorkflow
    {
        #region variables

        #region private variables

        /// <summary>
        /// Builds adjustments chapters, both fresh ones and ones rebuilt from a round's results; it
        /// is also passed to the base constructor.
        /// </summary>
        private readonly IAdjustmentsTestChapterFactory _adjustmentsChapterFactory;
        /// <summary>
        /// Builds functional-test chapters, either whole or from a single passed adjustment item,
        /// and adds items to an existing one.
        /// </summary>
        private readonly IFunctionalTestsAfterAdjustmentsBaseTestChapterFactory _testChapterFactory;
        /// <summary>
        /// May be null, in which case no next-steps chapter is added when chapters are created or
        /// rebuilt.
        /// </summary>
        private readonly ISpecialDefineNextStepsTestChapterFactory _nextStepsChapterFactory;
        /// <summary>
        /// Supplies the current customer report, which TestCompleted reads to see whether the last
        /// workflow control asks for a repeat.
        /// </summary>
        private readonly ICustomerReportFileHandler _customerReportFileHandler;

        #endregion

        #endregion

        #region properties

        /// <summary>
        /// Returns item name.
        /// </summary>
        public override string Name => AquariusText.RepeatAdjustment;

        #endregion

        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public RepeatAdjustmentsBaseWorkflow(IAdjustmentsTestChapterFactory adjustmentsChapterFactory,
            IFunctionalTestsAfterAdjustmentsBaseTestChapterFactory testChapterFactory, ISpecialDefineNextStepsTestChapterFactory nextStepsChapterFactory,
            IAquariusCustomerReportFileHandler customerReportFileHandler)
            : base(adjustmentsChapterFactory)
        {
            _adjustmentsChapterFactory = adjustmentsChapterFactory;
            _testChapterFactory = testChapterFactory;
            _nextStepsChapterFactory = nextStepsChapterFactory;
            _customerReportFileHandler = customerReportFileHandler;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Creates Chapters for Workflow.
        /// </summary>
        protected override List<Chapter> CreateChapters()
        {
            // Passing true leaves TestCompleted unsubscribed from this chapter's items.
            var chapters = new List<Chapter> { CreateAdjustmentsChapter(true) };
            if (_nextStepsChapterFactory != null)
            {
                chapters.Add(CreateSpecialDefineNextStepsChapter(true));
            }

            return chapters;
        }

        /// <summary>
        /// Rebuilds chapters from stored results whose keys end in "RepeatAdj n" or "RepeatAfterAdj
        /// n", where n is the round number.
        /// </summary>
        protected override List<Chapter> CreateChapters(Dictionary<object, ExecutorResult> finishedResults)
        {
            var chapters = new List<Chapter>();

            // Rounds run from 1 to the highest number found; for example, keys "Piston RepeatAdj
            // 1" and "Piston RepeatAfterAdj 2" give two rounds.
            var numberOfRepeats = GetNumberOfRepeats(finishedResults);
            for (var counter = 1; counter <= numberOfRepeats; counter++)
            {
                var execResults = new Dictionary<object, ExecutorResult>();
                var afterAdjChapters = new List<Chapter>();
                // Keys are read in the reverse of the dictionary's enumeration order, so
                // after-adjustment chapters are collected in that reversed order.
                foreach (var key in finishedResults.Keys.Reverse())
                {
                    var k = key.ToString();
                    // The round number is matched as the whole last token, so "RepeatAdj 1" does
                    // not match a key ending in "RepeatAdj 11".
                    if (k.EndsWith($"{"RepeatAdj"} {counter}"))
                    {
                        // "Piston RepeatAdj 2" is stored under "Piston Adj". If two keys in one
                        // round share a first word, Add throws.
                        execResults.Add(k.Split(' ').First() + " Adj", finishedResults[key]);
                    }
                    else if (k.EndsWith($"{"RepeatAfterAdj"} {counter}"))
                    {
                        // Each after-adjustment result gets a chapter of its own, holding one
                        // entry renamed to "<first word> AfterAdj".
                        afterAdjChapters.Add(_testChapterFactory.CreateTestChapter(new Dictionary<object, ExecutorResult> {
                            { k.Split(' ').First() + " AfterAdj", finishedResults[key] } }));
                    }
                }

                // The round's adjustments chapter is built once all its keys are read, followed by
                // its tests after adjustment and one next-steps chapter.
                if (execResults.Count > 0 || afterAdjChapters.Count > 0)
                {
                    chapters.Add(_adjustmentsChapterFactory.CreateTestChapter(execResults));
                    chapters.AddRange(afterAdjChapters);
                    if (_nextStepsChapterFactory != null)
                    {
                        // The next-steps chapter of every round is built from all finished
                        // results, not from that round's subset.
                        chapters.Add(_nextStepsChapterFactory.CreateTestChapter(finishedResults));
                    }
                }
            }

            // Returns here only if at least one round produced chapters. Results without round
            // numbers fall through to the single-chapter layout below.
            if (chapters.Count > 0)
            {
                return chapters;
            }

            chapters.Add(_adjustmentsChapterFactory.CreateTestChapter(finishedResults));
            if (_nextStepsChapterFactory != null)
            {
                chapters.Add(_nextStepsChapterFactory.CreateTestChapter(finishedResults));
            }

            return chapters;
        }

        protected override void AddNextChapter()
        {
            // Counted once before the loop, so changes the base call makes to InactiveChapters do
            // not change how many times it runs.
            var numberOfAddedChapters = InactiveChapters.Count;
            for (int i = 0; i < numberOfAddedChapters; i++)
            {
                base.AddNextChapter();
            }
        }

        /// <summary>
        /// Returns the largest integer found as the last whitespace-separated token of any key
        /// containing "Repeat", or 0 if none parses.
        /// </summary>
        private int GetNumberOfRepeats(Dictionary<object, ExecutorResult> finishedResults)
        {
            int number = 0;
            var repeatKeys = finishedResults.Keys.Where(key => key.ToString().Contains("Repeat"));

            foreach (var key in repeatKeys)
            {
                if (int.TryParse(key.ToString().Split().Last(), out int result) && result > number)
                {
                    number = result;
                }
            }

            return number;
        }

        /// <summary>
        /// Creates RepeatAdjustments chapter for this Workflow.
        /// </summary>
        private Chapter CreateAdjustmentsChapter(bool isInternal)
        {
            // The internal flag decides whether TestCompleted is subscribed to each item; it is
            // subscribed only when the flag is false.
            var chapter = _adjustmentsChapterFactory.CreateTestChapter(TestChapterType.Full);
            foreach (var item in chapter.Items)
            {
                if (isInternal == false)
                {
                    item.Completed += TestCompleted;
                }
            }

            return chapter;
        }

        /// <summary>
        /// Creates RepeatAdjustments chapter for this Workflow with definable Modules.
        /// </summary>
        public async Task<Chapter> CreateAdjustmentsChapter()
        {
            // Builds the chapter from the defined modules and always subscribes TestCompleted to
            // its items.
            var chapter = await _adjustmentsChapterFactory.CreateTestChapterFromDefinedModules(CancellationToken.None);
            foreach (var item in chapter.Items)
            {
                item.Completed += TestCompleted;
            }

            return chapter;
        }


        /// <summary>
        /// Creates FunctionalTestsAfterAdjustments chapter for this Workflow.
        /// </summary>
        private Chapter CreateFunctionalTestsAfterAdjustmentsChapter(bool isInternal)
        {
            var chapter = _testChapterFactory.CreateTestChapter(TestChapterType.Full);
            foreach (var item in chapter.Items)
            {
                if (isInternal == false)
                {
                    item.Completed += TestCompleted;
                }
            }

            return chapter;
        }

        /// <summary>
        /// Creates FunctionalTestsAfterAdjustments chapter for this Workflow.
        /// </summary>
        public Chapter CreateFunctionalTestsAfterAdjustmentsChapter()
        {
            // The public path always subscribes TestCompleted to the chapter's items.
            return CreateFunctionalTestsAfterAdjustmentsChapter(false);
        }

        /// <summary>
        /// Creates SpecialDefineNextSteps chapter for this Workflow.
        /// </summary>
        private Chapter CreateSpecialDefineNextStepsChapter(bool isInternal)
        {
            var chapter = _nextStepsChapterFactory.CreateTestChapter(TestChapterType.Full);
            foreach (var item in chapter.Items)
            {
                if (isInternal == false)
                {
                    item.Completed += TestCompleted;
                }
            }

            return chapter;
        }

        /// <summary>
        /// Creates SpecialDefineNextSteps chapter for this Workflow.
        /// </summary>
        public Chapter CreateSpecialDefineNextStepsChapter()
        {
            // The public path always subscribes TestCompleted to the chapter's items.
            return CreateSpecialDefineNextStepsChapter(false);
        }

        /// <summary>
        /// Creates RepeatAdjustments chapter for this Workflow with definable Modules.
        /// </summary>
        public async Task<Chapter> CreateAdjustmentsChapterFromDefinedModules()
        {
            // TestCompleted uses this when a repeat is requested, to build the new round's
            // adjustments chapter.
            var chapter = await _adjustmentsChapterFactory.CreateTestChapterFromDefinedModules(CancellationToken.None);
            foreach (var item in chapter.Items)
            {
                item.Completed += TestCompleted;
            }

            return chapter;
        }

        /// <summary>
        /// Decides if TestItems can be finished.
        /// </summary>
        protected override async void TestCompleted(object sender, System.EventArgs e)
        {
            if (sender is IWorkflowItem item)
            {
                // Taken before any chapters are added below, so it is the chapter that was last
                // when the item finished.
                Chapter lastActualChapter = Chapters.Last();

                // Only these four adjustment items lead to follow-up functional tests.
                if (item.Name == AquariusText.PistonHomePositionTitle || item.Name == AquariusText.SpindleCompensationTitle ||
                    item.Name == AquariusText.PistonForceAdjustmentTitle || item.Name == AquariusText.GeneratorInterfaceTitle)
                {
                    if (item.Result == ExecutorResult.Passed)
                    {
                        // If a functional-tests chapter is already last, the follow-up test is
                        // added to it instead of creating a new chapter.
                        if (lastActualChapter.Name == AquariusText.FunctionalTestsAfterAdjustmentsWorkflowTitle)
                        {
                            var count = lastActualChapter.Items.Count;
                            _testChapterFactory.AddFunctionalTestItemFromAdjustment(lastActualChapter, item);
                            // Comparing item counts shows whether the factory added an item, and
                            // only an added item gets the handler.
                            if (count < lastActualChapter.Items.Count)
                            {
                                lastActualChapter.Items[lastActualChapter.Items.Count - 1].Completed += TestCompleted;
                            }
                        }
                        else
                        {
                            var finishedChapter = item.Chapter;
                            // If the finished chapter is not in Chapters, IndexOf returns -1,
                            // which gives 0 here and fails the check below, so nothing is moved.
                            var indexOfNextChapter = Chapters.IndexOf(finishedChapter) + 1;
                            if (indexOfNextChapter > 0 && indexOfNextChapter < Chapters.Count)
                            {
                                // remove subsequent Chapter
                                MoveChapterToInactiveChapters(Chapters[indexOfNextChapter]);
                            }

                            // create and add new Chapter
                            var newChapter = _testChapterFactory.CreateTestChapterFromAdjustment(item);
                            // The new chapter goes at the end, not at the position of the chapter
                            // that was moved out.
                            Chapters.Add(newChapter);
                            foreach (var chapterItem in newChapter.Items)
                            {
                                chapterItem.Completed += TestCompleted;
                            }
                        }
                    }
                }

                else if (item.Name == WorkflowBaseText.DefineNextStepsTitle && item.Result == ExecutorResult.Passed &&
                         new AquariusMaintenanceReport(_customerReportFileHandler.GetActCustomerReport(), "")
                             .GetLastWorkflowControl() == TypeOfWorkflowControl.Repeat)
                {
                    // Closing every existing chapter leaves only the new round's chapters open.
                    foreach (var chapter in Chapters)
                    {
                        chapter.IsOpen = false;
                    }

                    var secondAdjustmentChapter = await CreateAdjustmentsChapterFromDefinedModules();
                    Chapters.Add(secondAdjustmentChapter);
                    var lastChapter = CreateSpecialDefineNextStepsChapter();
                    Chapters.Add(lastChapter);

                    // Stops the workflow from finishing before the new round has been worked
                    // through.
                    CanFinish = false;
                }

                // In the repeat branch this runs only after the awaited chapter creation has
                // finished, so the base logic sees the new chapters.
                base.TestCompleted(sender, e);
            }
        }

        /// <summary>
        /// Checks if item can be opened by user.
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>true if item is allowed to open, false if not</returns>
        public override bool CanStartItem(IWorkflowItem item)
        {
            // Walks from the last chapter backwards and stops at the first chapter whose name was
            // already seen, so only items in the trailing run of distinctly named chapters can
            // start. For example, with chapters [Adjustments, Next, Adjustments, Next], only items
            // in the last two can start.
            List<string> done = new List<string>();
            for (var i = Chapters.Count - 1; i >= 0; i--)
            {
                var chapter = Chapters[i];
                if (done.Contains(chapter.Name))
                {
                    return false;
                }

                if (chapter.Items.Contains(item))
                {
                    return true;
                }

                done.Add(chapter.Name);
            }

            return false;
        }

        /// <summary>
        /// Moves Chapter to InactiveChapters.
        /// </summary>
        protected virtual void MoveChapterToInactiveChapters(Chapter chapter)
        {
            // Removing the chapter from Chapters first means it is never listed in both
            // collections at once.
            Chapters.Remove(chapter);
            InactiveChapters.Add(chapter);
        }

        #endregion
    }
}
