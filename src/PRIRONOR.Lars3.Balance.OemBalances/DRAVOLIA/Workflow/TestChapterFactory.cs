/*
 * Builds the DRAVOLIA workflow chapters. The test chapter lists the certificate, sensitivity,
 * repeatability, eccentricity and linearity test items, and the adjustment chapter is chosen from
 * the results of a finished test set. The type of test chapter decides which items are mandatory
 * and whether the list is filtered. Subclasses supply the adjustment items that follow a failed
 * external sensitivity test, and the three adjustment getters map the base item requests to
 * DRAVOLIA activity types.
 */
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using System.Collections.Generic;
using System.Linq;

namespace PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA.Workflow
{
    public abstract class TestChapterFactory : OemBalances.Workflow.TestChapterFactory
    {
        public TestChapterFactory(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core)
            : base(activityFactory, builtInWeights, core)
        {
        }

        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            // Only the adjusted-only chapter is unfiltered, and only in that chapter are the
            // repeatability, eccentricity and linearity items mandatory; the sensitivity item is
            // mandatory in every chapter type.
            var chapter = new Chapter { IsFilteredList = testChapterType != TestChapterType.AdjustedOnlyTests };

            if (testChapterType == TestChapterType.AllTests)
            {
                // The certificate item is added only for AllTests, and then it comes first.
                chapter.AddItem(new CertificateWorkflowItem(chapter));
            }

            chapter.AddItem(GetWorkflowItem(typeof(OemBalances.DRAVOLIA.Test.Sensitivity.External.ExternalSensitivityTestActivity), chapter, true));
            chapter.AddItem(GetWorkflowItem(typeof(OemBalances.DRAVOLIA.Test.Repeatability.External.ExternalRepeatabilityTestActivity), chapter, testChapterType == TestChapterType.AdjustedOnlyTests));
            // The repeatability activity is added twice, the second time under the additional
            // external repeatability title, so the two runs appear as separate items.
            chapter.AddItem(GetWorkflowItem(
                typeof(OemBalances.DRAVOLIA.Test.Repeatability.External.ExternalRepeatabilityTestActivity),
                chapter, testChapterType == TestChapterType.AdjustedOnlyTests,
                Text.AdditionalExternalRepeatabilityTestTitle)
                );
            chapter.AddItem(GetWorkflowItem(typeof(OemBalances.DRAVOLIA.Test.Eccentricity.ExternalEccentricityTestActivity), chapter, testChapterType == TestChapterType.AdjustedOnlyTests));
            chapter.AddItem(GetWorkflowItem(typeof(OemBalances.DRAVOLIA.Test.Linearity.Differential.LinearityDifferentialTestActivity), chapter, testChapterType == TestChapterType.AdjustedOnlyTests));

            return chapter;
        }

        public override Chapter CreateAdjustmentChapter(IReadOnlyList<IWorkflowItem> testSet)
        {
            var chapter = new Chapter();
            chapter.Name = Text.Adjustments;
            var mustPerformLinearityAdjustment = false;
            List<IWorkflowItem> failList = testSet.Where(x => x.Result == ExecutorResult.Failure && (x.Name != GetActivityDisplayName(typeof(OemBalances.DRAVOLIA.Test.Sensitivity.External.ExternalSensitivityTestActivity)) || x.Name != GetActivityDisplayName(typeof(OemBalances.DRAVOLIA.Test.Eccentricity.ExternalEccentricityTestActivity)))).ToList();

            // With no failed item, the adjustment chapter is returned holding only its name.
            if (failList.Count == 0)
            {
                return chapter;
            }

            // Only the first failure in test-set order decides the adjustments; later failures are
            // not looked at.
            var first = failList.First();

            // A failed linearity test first gets a mandatory linearity adjustment and then also
            // the sensitivity adjustment list below. A failed sensitivity test gets only that
            // list, and any other first failure leaves the chapter empty.
            if (first.Name == GetActivityDisplayName(typeof(OemBalances.DRAVOLIA.Test.Linearity.Differential.LinearityDifferentialTestActivity)))
            {
                mustPerformLinearityAdjustment = true;
                chapter.AddItem(GetLinearityAdjustmentWorkflowItem(chapter, true));
            }

            if (mustPerformLinearityAdjustment || first.Name == GetActivityDisplayName(typeof(OemBalances.DRAVOLIA.Test.Sensitivity.External.ExternalSensitivityTestActivity)))
            {
                foreach (var workflowItem in GetAdjustmentListForFailedExternalSensitivityTest(chapter))
                {
                    chapter.AddItem(workflowItem);
                }
            }

            return chapter;
        }

        public override IWorkflowItem GetLinearityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
        {
            return GetWorkflowItem(typeof(OemBalances.DRAVOLIA.Adjustment.Linearity.LinearityAdjustmentActivity), chapter, isMandatory);
        }

        public override IWorkflowItem GetStandardAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
        {
            return GetWorkflowItem(typeof(OemBalances.DRAVOLIA.Adjustment.Standard.StandardAdjustmentActivity), chapter, isMandatory);
        }

        public override IWorkflowItem GetInternalUserSensitivityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
        {
            return GetWorkflowItem(typeof(OemBalances.DRAVOLIA.Adjustment.Sensitivity.InternalUser.InternalUserSensitivityAdjustmentActivity), chapter, isMandatory);
        }
    }
}
