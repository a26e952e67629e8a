using PRIRONOR.Lars3.Balance.BaseClasses.Workflow;
using PRIRONOR.Lars3.Balance.Test.Eccentricity.MC;
using PRIRONOR.Lars3.Balance.Test.Linearity.Differential.MC;
using PRIRONOR.Lars3.Balance.Test.Repeatability.ABA.External;
using PRIRONOR.Lars3.Balance.Test.Sensitivity.MC;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow
{
    /// <summary>
    /// Test and adjustment chapters of the mass comparator maintenance: the test chapter holds the
    /// mass comparator tests (ABA repeatability, eccentricity, differential linearity, sensitivity);
    /// the adjustment chapters are those of the balance. The mass comparator families register
    /// their own factory derived from it.
    /// </summary>
    public class McTestChapterFactory : TestChapterBaseFactory
    {
        public McTestChapterFactory(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core)
            : base(activityFactory, builtInWeights, core)
        {
        }

        /// <summary>
        /// The repeatability test is mandatory; the other tests are mandatory in the extended tests.
        /// A test set only chapter starts with the certificate item.
        /// </summary>
        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var chapter = new Chapter();

            if (testChapterType == TestChapterType.TestSetOnly)
            {
                chapter.AddItem(new CertificateWorkflowItem(chapter, null));
            }

            var isExtended = testChapterType == TestChapterType.ExtendedTests;
            chapter.AddItem(GetWorkflowItem(typeof(ExternalRepeatabilityAbaTestActivity), chapter, true));
            chapter.AddItem(GetWorkflowItem(typeof(McEccentricityTestActivity), chapter, isExtended));
            chapter.AddItem(GetWorkflowItem(typeof(McLinearityDifferentialTestActivity), chapter, isExtended));
            chapter.AddItem(GetWorkflowItem(typeof(McSensitivityTestActivity), chapter, isExtended));

            return chapter;
        }
    }
}
