/*
 * Adds two items after the inherited cleaning and inspection items in the shared first chapter, so
 * the run order is cleaning, inspection, door test, then internal weight test. Each step unlocks
 * once the step before it has a Passed, Failed or NotAvailable result. Both new items use the
 * inherited Activity_Completed handler, so finishing either one refreshes CanFinish and
 * HasUnsavedData and raises Completed.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.Workflow
{
  using System.Linq;
  using PRIRONOR.Lars3.Balance.Properties;
  using PRIRONOR.Lars3.Balance.Test.InternalWeightTest;
  using PRIRONOR.Lars3.Workflow;

  /// <summary>
  /// Analytical variant: after cleaning and inspection adds a mandatory door test and an internal
  /// weight test, both in the first chapter. The Tigris balances (their device info lists this
  /// namespace) take it as their cleaning and inspection.
  /// </summary>
  public class CleaningAndInspectionAnalyticalWorkflow : CleaningAndInspectionWorkflow, IUniqueExtension
  {
    public CleaningAndInspectionAnalyticalWorkflow(IActivityFactory activityFactory, IBalanceInfo balanceInfo) : base(activityFactory)
    {
      Chapter firstChapter = Chapters.First();

      _doorOperationTestWorkflowItem = new ActivityWorkflowItem(activityFactory, typeof(PRIRONOR.Lars3.Balance.Checklist.DoorTest.DoorTestActivity), firstChapter)
      {
        IsMandatory = true
      };
      _doorOperationTestWorkflowItem.Completed += Activity_Completed;
      firstChapter.AddItem(_doorOperationTestWorkflowItem);

      // An approved model gets an optional internal weight test; every other model must run it
      // before the workflow can finish.
      _internalWeightTestWorkflowItem = new ActivityWorkflowItem(activityFactory, typeof(InternalWeightTestWithFallbackActivity), firstChapter)
      {
        IsMandatory = balanceInfo.IsApprovedModel == false
      };
      _internalWeightTestWorkflowItem.Completed += Activity_Completed;
      firstChapter.AddItem(_internalWeightTestWorkflowItem);
    }

    public override bool CanFinish
    {
      get
      {
        // Finishing needs the base conditions and a door test result of Passed, Failed or
        // NotAvailable, whatever its IsMandatory flag. A mandatory weight test needs one of the
        // same three results, while an optional one never blocks: for an approved model with the
        // door test Passed and the weight test not run, this gives true.
        return base.CanFinish && (_doorOperationTestWorkflowItem.Result == ExecutorResult.Passed || _doorOperationTestWorkflowItem.Result == ExecutorResult.Failed || _doorOperationTestWorkflowItem.Result == ExecutorResult.NotAvailable)
          && (!_internalWeightTestWorkflowItem.IsMandatory || _internalWeightTestWorkflowItem.Result == ExecutorResult.Passed || _internalWeightTestWorkflowItem.Result == ExecutorResult.Failed || _internalWeightTestWorkflowItem.Result == ExecutorResult.NotAvailable);
      }
    }

    /// <summary>
    /// Items are compared by reference, and the two added items are checked first because the base
    /// method throws for any item it did not create.
    /// </summary>
    public override bool CanStartItem(IWorkflowItem item)
    {
      if (item == _doorOperationTestWorkflowItem)
        return InspectionWorkflowItem.Result == ExecutorResult.Passed || InspectionWorkflowItem.Result == ExecutorResult.Failed || InspectionWorkflowItem.Result == ExecutorResult.NotAvailable;
      else if (item == _internalWeightTestWorkflowItem)
        return _doorOperationTestWorkflowItem.Result == ExecutorResult.Passed || _doorOperationTestWorkflowItem.Result == ExecutorResult.Failed || _doorOperationTestWorkflowItem.Result == ExecutorResult.NotAvailable;
      else
        return base.CanStartItem(item);
    }

    private readonly ActivityWorkflowItem _doorOperationTestWorkflowItem;
    private readonly ActivityWorkflowItem _internalWeightTestWorkflowItem;
  }
}
