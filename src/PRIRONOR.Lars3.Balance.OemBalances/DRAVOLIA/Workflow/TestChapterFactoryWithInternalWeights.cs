/*
 * Chapter factory for DRAVOLIA balances with internal weights. The adjustments after a failed
 * external sensitivity test, and the service and user sensitivity adjustments, all use the
 * internal-weight activities and are all mandatory.
 */
using PRIRONOR.Lars3.Workflow;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA.Workflow
{
    public class TestChapterFactoryWithInternalWeights : TestChapterFactory
    {
        public TestChapterFactoryWithInternalWeights(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core)
            : base(activityFactory, builtInWeights, core)
        {
        }

        protected override List<IWorkflowItem> GetAdjustmentListForFailedExternalSensitivityTest(Chapter chapter)
        {
            // Added in this order, so the chapter lists the standard adjustment before the
            // internal service and then the internal user sensitivity adjustment.
            return new List<IWorkflowItem>
            {
                GetStandardAdjustmentWorkflowItem(chapter, true),
                GetInternalServiceSensitivityAdjustmentWorkflowItem(chapter, true),
                GetInternalUserSensitivityAdjustmentWorkflowItem(chapter, true)
            };
        }

        protected override IWorkflowItem GetServiceSensitivityAdjustmentWorkflowItem(Chapter chapter)
        {
            return GetInternalServiceSensitivityAdjustmentWorkflowItem(chapter, true);
        }

        protected override IWorkflowItem GetUserSensitivityAdjustmentWorkflowItem(Chapter chapter)
        {
            return GetInternalUserSensitivityAdjustmentWorkflowItem(chapter, true);
        }
    }
}
