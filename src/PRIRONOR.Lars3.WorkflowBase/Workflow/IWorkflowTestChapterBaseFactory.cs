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
        AfterAdjustmentTest,

        /// <summary>
        /// Chapter of a new job
        /// </summary>
        New,

        /// <summary>
        /// Chapter with all its items
        /// </summary>
        Full,

        /// <summary>
        /// Chapter with its usual items
        /// </summary>
        Normal,

        /// <summary>
        /// Chapter without items; they are added later
        /// </summary>
        EmptyChapter,

        /// <summary>
        /// Chapter without the setup items
        /// </summary>
        NoSetup,

        /// <summary>
        /// Standard repair center test, sensor test included
        /// </summary>
        StandardRepairCenterWithSensor,

        /// <summary>
        /// All tests
        /// </summary>
        AllTests,

        /// <summary>
        /// Only the tests of the adjusted ranges
        /// </summary>
        AdjustedOnlyTests,

        /// <summary>
        /// Tests with the extended items mandatory
        /// </summary>
        ExtendedTests,

        /// <summary>
        /// Test set only, with the certificate item
        /// </summary>
        TestSetOnly,

        /// <summary>
        /// Chapter of the create step
        /// </summary>
        Create
    }
}
