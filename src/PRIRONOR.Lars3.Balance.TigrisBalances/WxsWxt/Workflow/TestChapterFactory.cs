/*
 * Builds the test and adjustment chapters for this balance family. CreateTestChapter lays out a
 * fixed sequence of repeatability, eccentricity, linearity and sensitivity test items, with a
 * certificate item in front for quick tests. CreateAdjustmentChapter reads the results of such a
 * test set, matching items to tests by display name, and fills a named adjustment chapter. Its
 * eccentricity step comes from the GetEccentricityAdjustmentWorkflowItem override, which supplies
 * this family's eccentricity adjustment activity.
 */
using System.Linq;
using System.Collections.Generic;

using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using PRIRONOR.Lars3.Workflow;

using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.Properties;

using PRIRONOR.Lars3.Balance.TigrisBalances.Workflow;
using PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Test.Repeatability.External;
using PRIRONOR.Lars3.Balance.Test.Eccentricity;
using PRIRONOR.Lars3.Balance.Test.Linearity.Differential;
using PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Test.Sensitivity;
using PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Adjustment.Eccentricity;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Workflow
{
    public class TestChapterFactory : PRIRONOR.Lars3.Balance.TigrisBalances.Workflow.TestChapterFactory
    {
        public TestChapterFactory(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core)
            : base(activityFactory, builtInWeights, core)
        {
        }

        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var testChapter = new Chapter();

            // Only a quick test starts with the certificate item; every other chapter type begins
            // with repeatability.
            if (testChapterType == TestChapterType.QuickTest)
                testChapter.AddItem(new CertificateWorkflowItem(testChapter));

            // The first three tests are mandatory only in an after-adjustment test and optional
            // for the other chapter types.
            testChapter.AddItem(GetWorkflowItem(typeof(ExternalRepeatabilityTestActivity),
                                                testChapter,
                                                (testChapterType == TestChapterType.AfterAdjustmentTest)));
            testChapter.AddItem(GetWorkflowItem(typeof(ExternalEccentricityTestActivity),
                                                testChapter,
                                                (testChapterType == TestChapterType.AfterAdjustmentTest)));
            testChapter.AddItem(GetWorkflowItem(typeof(LinearityDifferentialTestActivity),
                                                testChapter,
                                                (testChapterType == TestChapterType.AfterAdjustmentTest)));
            // Sensitivity is mandatory for every chapter type.
            testChapter.AddItem(GetWorkflowItem(typeof(ExternalSensitivityTestActivity),
                                                testChapter,
                                                isMandatory: true));

            return testChapter;
        }

        /// <summary>
        /// Adjustments cascade from the first failed test in the test set, repeatability excluded.
        /// Eccentricity brings in linearity and all sensitivity adjustments. Linearity brings in
        /// the sensitivity ones. Sensitivity brings in only its own. For example, if eccentricity
        /// passed and linearity failed, the chapter holds linearity, standard, internal
        /// service and internal user adjustments.
        /// </summary>
        public override Chapter CreateAdjustmentChapter(IReadOnlyList<IWorkflowItem> testSet)
        {
            var adjustmentChapter = new Chapter();
            adjustmentChapter.Name = Text.Adjustments;
            // This flag carries the cascade: once a block adds its step, each later block runs
            // whichever test failed first.
            bool wasCalledSet = false; 

            // Items are matched by Name against the activity display name, and a failed
            // repeatability test never leads to an adjustment.
            var adjustableItems = testSet.Where(x => x.Result == ExecutorResult.Failed && x.Name != GetActivityDisplayName(typeof(ExternalRepeatabilityTestActivity))).ToList();

            // With no failed adjustable test, the chapter is returned named but empty.
            if(!adjustableItems.Any())
                return adjustmentChapter;

            // Only the earliest failed item counts, because the later adjustments are added by
            // the cascade anyway.
            var first = adjustableItems.First();

            if (first.Name == GetActivityDisplayName(typeof(ExternalEccentricityTestActivity)))
            {
                wasCalledSet = true;
                adjustmentChapter.AddItem(GetEccentricityAdjustmentWorkflowItem(adjustmentChapter, true));
            }
            if(wasCalledSet || first.Name == GetActivityDisplayName(typeof(LinearityDifferentialTestActivity)))
            {
                wasCalledSet = true;
                adjustmentChapter.AddItem(GetLinearityAdjustmentWorkflowItem(adjustmentChapter, true));
            }
            // The last block does not set the flag because nothing follows it. If the first failed
            // item matches none of the three names, the chapter stays empty.
            if (wasCalledSet || first.Name == GetActivityDisplayName(typeof(ExternalSensitivityTestActivity)))
            {
                adjustmentChapter.AddItem(GetStandardAdjustmentWorkflowItem(adjustmentChapter, true));
                adjustmentChapter.AddItem(GetInternalServiceSensitivityAdjustmentWorkflowItem(adjustmentChapter, true));
                adjustmentChapter.AddItem(GetInternalUserSensitivityAdjustmentWorkflowItem(adjustmentChapter, true));
            }

            return adjustmentChapter;
        }

        /// <summary>
        /// Supplies this family's EccentricityAdjustmentActivity, and CreateAdjustmentChapter
        /// reaches it through this virtual call.
        /// </summary>
        public override IWorkflowItem GetEccentricityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
        {
            return GetWorkflowItem(typeof(EccentricityAdjustmentActivity), chapter, isMandatory);
        }
    }
}
