/*
 * Works like the McTestChapterFactory beside it, but over TestChapterFactory: it points five
 * adjustment workflow items, external service sensitivity included, at DaVinci activity types.
 * Every override passes the type, the chapter and isMandatory on to the inherited GetWorkflowItem
 * unchanged, and any getters not overridden here keep the base class's activity types.
 */
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Singularity;
using PRIRONOR.Singularity.Collections;

namespace PRIRONOR.Lars3.Balance.DaVinci.Workflow
{
	public class TestChapterFactory : PRIRONOR.Lars3.Balance.Workflow.TestChapterFactory
	{
		/// <summary>
		/// Holds no fields of its own; the activity factory, built-in weights and core are only
		/// passed on to the base constructor.
		/// </summary>
		public TestChapterFactory(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core)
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

		/// <summary>
		/// The McTestChapterFactory in this namespace has no such override, so in that factory this
		/// item still comes from its base class.
		/// </summary>
		public override IWorkflowItem GetExternalServiceSensitivityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
		{
			return GetWorkflowItem(typeof(PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Sensitivity.ExternalServiceSensitivity.ExternalServiceSensitivityAdjustmentActivity), chapter, isMandatory);
		}
	}
}
