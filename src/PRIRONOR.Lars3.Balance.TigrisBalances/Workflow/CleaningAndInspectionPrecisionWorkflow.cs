/*
 * Adds one internal weight test after the inherited cleaning and inspection items in the first
 * chapter. It can start once inspection has a Passed, NotAvailable or Failed result, and it is
 * mandatory only for models not flagged as approved.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.Workflow
{
  using System.Linq;
  using PRIRONOR.Lars3.Balance.Checklist.Cleaning;
  using PRIRONOR.Lars3.Balance.Checklist.Inspection;
  using PRIRONOR.Lars3.Balance.Test.InternalWeightTest;
  using PRIRONOR.Lars3.Workflow;

  public class CleaningAndInspectionPrecisionWorkflow : CleaningAndInspectionWorkflow
  {
    public CleaningAndInspectionPrecisionWorkflow(IActivityFactory activityFactory, IBalanceInfo balanceInfo) : base(activityFactory)
    {
      Chapter firstChapter = Chapters.First();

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
        // A mandatory weight test blocks finishing until its result is Passed or Failed, so unlike
        // the start check, NotAvailable does not count here; an optional test never blocks.
        return base.CanFinish && !(_internalWeightTestWorkflowItem.IsMandatory && _internalWeightTestWorkflowItem.Result != ExecutorResult.Passed && _internalWeightTestWorkflowItem.Result != ExecutorResult.Failed);
      }
    }

    public override bool CanStartItem(IWorkflowItem item)
    {
      // Handled before delegating because the base method throws for items it did not create.
      if (item == _internalWeightTestWorkflowItem)
        return InspectionWorkflowItem.Result == ExecutorResult.Passed || InspectionWorkflowItem.Result == ExecutorResult.NotAvailable || InspectionWorkflowItem.Result == ExecutorResult.Failed;
      else
        return base.CanStartItem(item);
    }

    private readonly ActivityWorkflowItem _internalWeightTestWorkflowItem;
  }
}
