using System;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.BaseClasses.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow.AsFoundTest;

namespace PRIRONOR.Lars3.Balance.Workflow.AsLeftTest
{
    /// <summary>
    /// The tests of the balance as left, in the chapter the test chapter factory of the balance
    /// builds for the test set (headed by the certificate item); it can finish once its mandatory
    /// tests have a result.
    /// </summary>
    public class AsLeftTestWorkflow : AsFoundTestBaseWorkflow, IAsLeftTestWorkflow, IUniqueExtension
    {
        public AsLeftTestWorkflow(ITestChapterBaseFactory testChapterFactory)
            : base(testChapterFactory)
        {
        }

        public override string Name
        {
            get { return Text.AsLeftTestWorkflowTitle; }
        }

        public override Task InitializeAsync()
        {
            if (!Chapters.Any())
            {
                var chapter = TestChapterFactory.CreateTestChapter(TestChapterType.TestSetOnly);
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
