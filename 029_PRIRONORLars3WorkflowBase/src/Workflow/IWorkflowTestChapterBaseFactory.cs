using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.WorkflowBase.Workflow
{
    /// <summary>
    /// Factory interface for a test chapter
    /// </summary>
    public interface IWorkflowTestChapterBaseFactory
    {
        /// <summary>
        /// Initializes a test chapter
        /// </summary>
        Chapter CreateTestChapter(TestChapterType testChapterType);

    }




    /// <summary>
    /// Test chapter types
    /// </summary>
    public enum TestChapterType
    {
        /// <summary>
        /// Initial quick test
        /// </summary>
        QuickTest,

        /// <summary>
        /// Test after adjustment
        /// </summary>
        AfterAdjustmentTest
    }
}
