using PRIRONOR.Lars3.Balance.TigrisBalances.Workflow;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.X_Precision.Workflow
{
  /// <summary>
  /// The cleaning and inspection of the X precision balances (and the weighing modules built on
  /// them): the precision variant, registered for the families that list this namespace.
  /// </summary>
  public class CleaningAndInspectionWorkflow : CleaningAndInspectionPrecisionWorkflow, IUniqueExtension
  {
    public CleaningAndInspectionWorkflow(IActivityFactory activityFactory, IBalanceInfo balanceInfo)
      : base(activityFactory, balanceInfo)
    {
    }
  }
}
