using System;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.BaseClasses.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow.AsFoundTest;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Workflow
{
    /// <summary>
    /// Base of the as-found and as-left test workflows of the balance: one chapter of the given type
    /// from the test chapter factory of the balance; it can finish once its mandatory tests have a result.
    /// </summary>
    public abstract class TestChapterBaseWorkflow : AsFoundTestBaseWorkflow
    {
        private readonly TestChapterType _testChapterType;

        protected TestChapterBaseWorkflow(ITestChapterBaseFactory testChapterFactory, TestChapterType testChapterType)
            : base(testChapterFactory)
        {
            _testChapterType = testChapterType;
        }

        public override Task InitializeAsync()
        {
            if (!Chapters.Any())
            {
                var chapter = TestChapterFactory.CreateTestChapter(_testChapterType);
                chapter.Name = Name;
                foreach (var item in chapter.Items)
                {
                    item.Completed += Item_Completed;
                }
                Chapters.Add(chapter);
            }

            return Task.FromResult(0);
        }

        private void Item_Completed(object sender, EventArgs e)
        {
            CanFinish = Chapters.All(chapter => chapter.MandatoryItems.All(item => item.Result == ExecutorResult.Passed ||
                item.Result == ExecutorResult.Failed || item.Result == ExecutorResult.Attention || item.Result == ExecutorResult.NotAvailable));
            RaisePropertyChanged(nameof(HasUnsavedData));
            RaiseCompleted();
        }
    }
}
