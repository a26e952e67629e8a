namespace PRIRONOR.Lars3.Balance.TigrisBalances.Workflow
{
  using PRIRONOR.Lars3.Workflow;
  using PRIRONOR.Lars3.WorkflowBase.Workflow;

  /// <summary>
  /// Test and adjustment chapters of the Tigris balances: the tests and the adjustment cascade of the
  /// balance, with the Tigris eccentricity adjustment and the Tigris service sensitivity
  /// adjustments in place of the balance base ones.
  /// </summary>
  public class TestChapterFactory : PRIRONOR.Lars3.Balance.Workflow.TestChapterFactory
  {
    public TestChapterFactory(IActivityFactory activityFactory, IBuiltInWeights builtInWeights, ICore core)
      : base(activityFactory, builtInWeights, core)
    {
    }

    public override IWorkflowItem GetEccentricityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
    {
      return GetWorkflowItem(typeof(TigrisBalances.Adjustment.Eccentricity.EccentricityAdjustmentActivity), chapter, isMandatory);
    }

    public override IWorkflowItem GetInternalServiceSensitivityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
    {
      return GetWorkflowItem(typeof(TigrisBalances.Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity), chapter, isMandatory);
    }

    public override IWorkflowItem GetExternalServiceSensitivityAdjustmentWorkflowItem(Chapter chapter, bool isMandatory)
    {
      return GetWorkflowItem(typeof(TigrisBalances.Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity), chapter, isMandatory);
    }
  }
}
