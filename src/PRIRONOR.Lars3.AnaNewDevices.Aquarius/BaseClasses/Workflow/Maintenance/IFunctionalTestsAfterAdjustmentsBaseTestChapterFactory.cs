/*
 * Builds functional test chapters from adjustment workflow items, either as a new chapter or by
 * adding an item to an existing chapter.
 */
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance
{
    public interface IFunctionalTestsAfterAdjustmentsBaseTestChapterFactory : IAquariusBaseTestChapterFactory
    {
        void AddFunctionalTestItemFromAdjustment(Chapter chapter, IWorkflowItem workflowItem);
        Chapter CreateTestChapterFromAdjustment(IWorkflowItem workflowItem);
    }
}
