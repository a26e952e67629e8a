/*
 * Builds the Mc test chapter for these balances as a single filtered Chapter. For
 * TestChapterType.Create a certificate item comes first. Then come four repeatability items: the
 * ABA and combined external tests, each added with the last GetWorkflowItem argument true and then
 * again with false. Eccentricity, differential linearity and sensitivity items follow, all with
 * false. Items appear in the order of the AddItem calls.
 */
using PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator;
using PRIRONOR.Lars3.Balance.Test.Repeatability.ABA.External;
using PRIRONOR.Lars3.Balance.Test.Repeatability.ABA.ExternalCombined;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase;

namespace PRIRONOR.Lars3.Balance.IndustryBalances.WorkFlow.Mc
{
    public class McTestChapterFactory : PRIRONOR.Lars3.Balance.Workflow.McTestChapterFactory
    {
        public McTestChapterFactory(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core)
            : base(activityFactory, builtInWeights, core)
        {
        }

        public override PRIRONOR.Lars3.Workflow.Chapter CreateTestChapter(PRIRONOR.Lars3.WorkflowBase.Workflow.TestChapterType testChapterType)
        {
            var linearityChapter = new Chapter
            {
                IsFilteredList = true
            };

            // Only the Create chapter type gets the certificate item; any other type starts
            // directly with the tests.
            if (testChapterType == PRIRONOR.Lars3.WorkflowBase.Workflow.TestChapterType.Create)
            {
                linearityChapter.AddItem(new CertificateWorkflowItem(linearityChapter, null));
            }

            // Both repeatability types are added first with true, and the same two types are then
            // added again with false.
            linearityChapter.AddItem(GetWorkflowItem(typeof(ExternalRepeatabilityAbaTestActivity), linearityChapter, true));
            linearityChapter.AddItem(GetWorkflowItem(typeof(ExternalRepeatabilityCombinedTestActivity), linearityChapter, true));
            linearityChapter.AddItem(GetWorkflowItem(typeof(ExternalRepeatabilityAbaTestActivity), linearityChapter, false));
            linearityChapter.AddItem(GetWorkflowItem(typeof(ExternalRepeatabilityCombinedTestActivity), linearityChapter, false));

            // These three items are added with false only, and sensitivity is always last.
            linearityChapter.AddItem(GetWorkflowItem(typeof(Test.Eccentricity.MC.McEccentricityTestActivity), linearityChapter, false));
            linearityChapter.AddItem(GetWorkflowItem(typeof(Test.Linearity.Differential.MC.McLinearityDifferentialTestActivity), linearityChapter, false));
            linearityChapter.AddItem(GetWorkflowItem(typeof(Test.Sensitivity.MC.McSensitivityTestActivity), linearityChapter, false));

            return linearityChapter;
        }        
    }
}
