/*
 * Overrides one factory hook so the external user sensitivity adjustment step uses a specific
 * activity type, and forwards every constructor dependency to the base factory.
 */
using PRIRONOR.Lars3;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.LA.Workflow
{
	public class TestChapterFactory : BaseClasses.Workflow.TestChapterBaseFactory, IUniqueExtension
	{
		public TestChapterFactory(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core) 
			: base(activityFactory, builtInWeights, core)
		{
		}

		public override IWorkflowItem GetExternalUserSensitivityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
		{
			// The relative name Adjustment is looked up outward from this namespace, so the
			// nearest enclosing match wins.
			return GetWorkflowItem(typeof(Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivity), chapter, isMandatory);
		}
	}
}
