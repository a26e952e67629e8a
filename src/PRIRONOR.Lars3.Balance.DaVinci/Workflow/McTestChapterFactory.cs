/*
 * Swaps the activity types behind four adjustment workflow items of the inherited
 * McTestChapterFactory for the ones in the DaVinci Adjustment namespaces, and leaves the rest of
 * the base behaviour in place. Each override hands the activity type, the chapter and the
 * isMandatory flag to the inherited GetWorkflowItem, so how an item is built stays with the base
 * class.
 */
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Singularity.Collections;

namespace PRIRONOR.Lars3.Balance.DaVinci.Workflow
{
	public class McTestChapterFactory : PRIRONOR.Lars3.Balance.Workflow.McTestChapterFactory
	{
		/// <summary>
		/// All three dependencies go straight to the base constructor, and this class keeps no
		/// state of its own.
		/// </summary>
		public McTestChapterFactory(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core)
			: base(activityFactory, builtInWeights, core)
		{
		}

		public override IWorkflowItem GetLinearityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
		{
			return GetWorkflowItem(typeof(PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Linearity.LinearityAdjustmentActivity), chapter, isMandatory);
		}

		public override IWorkflowItem GetStandardAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
		{
			return GetWorkflowItem(typeof(PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Standard.StandardAdjustmentActivity), chapter, isMandatory);
		}

		public override IWorkflowItem GetInternalServiceSensitivityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
		{
			return GetWorkflowItem(typeof(PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Sensitivity.InternalServiceSensitivity.InternalServiceSensitivityAdjustmentActivity), chapter, isMandatory);
		}

		public override IWorkflowItem GetInternalUserSensitivityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
		{
			return GetWorkflowItem(typeof(PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Sensitivity.InternalUserSensitivity.InternalUserSensitivityAdjustmentActivity), chapter, isMandatory);
		}
	}
}
