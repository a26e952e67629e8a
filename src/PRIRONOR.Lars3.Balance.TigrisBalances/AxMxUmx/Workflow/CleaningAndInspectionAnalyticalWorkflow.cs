/*
 * Extends the cleaning and inspection workflow by adding a door operation test and an internal
 * weight test to its first chapter, which forms a chain: inspection, then the door test, then the
 * weight test. Each step may start only once the step before it has Passed or is NotAvailable.
 * Finishing also needs the door test to have one of those results, and the weight test too unless
 * it is optional. The weight test is optional for approved models.
 */
using PRIRONOR.Lars3.Balance.Checklist.DoorTest;
using PRIRONOR.Lars3.Balance.TigrisBalances.Workflow;
using PRIRONOR.Lars3.Balance.Test.InternalWeightTest;
using PRIRONOR.Lars3.Workflow;
using System.Linq;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Workflow
{
    public class CleaningAndInspectionAnalyticalWorkflow : CleaningAndInspectionWorkflow, IUniqueExtension
    {
        private readonly ActivityWorkflowItem _doorOperationTestWorkflowItem;
        private readonly ActivityWorkflowItem _internalWeightTestWorkflowItem;

        public CleaningAndInspectionAnalyticalWorkflow(IActivityFactory activityFactory, IBalanceInfo balanceInfo) : base(activityFactory)
        {
            // This assumes the base workflow has already created at least one chapter, because
            // First throws on an empty sequence.
            var checklistChapter = Chapters.First();
            
            this._doorOperationTestWorkflowItem = new ActivityWorkflowItem(activityFactory, typeof(DoorTestActivity), checklistChapter)
            {
                IsMandatory = true
            };
            this._doorOperationTestWorkflowItem.Completed += Activity_Completed;
            checklistChapter.AddItem(this._doorOperationTestWorkflowItem);

            // For approved models the weight test is optional, and CanFinish then ignores its
            // result.
            this._internalWeightTestWorkflowItem = new ActivityWorkflowItem(activityFactory, typeof(InternalWeightTestWithFallbackActivity), checklistChapter)
            {
                IsMandatory = !balanceInfo.IsApprovedModel
            };
            this._internalWeightTestWorkflowItem.Completed += Activity_Completed;
            checklistChapter.AddItem(this._internalWeightTestWorkflowItem);
        }

        public override bool CanFinish
        {
            get
            {
                if (base.CanFinish)
                {
                    if (this._doorOperationTestWorkflowItem.Result == ExecutorResult.Passed ||
                       this._doorOperationTestWorkflowItem.Result == ExecutorResult.NotAvailable)
                    {
                        // An optional weight test never blocks finishing, even if it failed or was
                        // never run.
                        return !this._internalWeightTestWorkflowItem.IsMandatory ||
                            this._internalWeightTestWorkflowItem.Result == ExecutorResult.Passed ||
                            this._internalWeightTestWorkflowItem.Result == ExecutorResult.NotAvailable;
                    }
                }

                return false;
            }
        }

        public override bool CanStartItem(IWorkflowItem item)
        {
            if (item == this._doorOperationTestWorkflowItem)
            {
                // The door test waits on the result of the inspection item from the base workflow.
                return this.InspectionWorkflowItem.Result == ExecutorResult.Passed ||
                       this.InspectionWorkflowItem.Result == ExecutorResult.NotAvailable;
            }

            if (item == this._internalWeightTestWorkflowItem)
            {
                return this._doorOperationTestWorkflowItem.Result == ExecutorResult.Passed ||
                        this._doorOperationTestWorkflowItem.Result == ExecutorResult.NotAvailable;
            }

            // Any other item keeps the ordering rules of the base workflow.
            return base.CanStartItem(item);
        }                
    }
}
