using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// Builds the chapter of the functional tests repeated after an adjustment.
    /// </summary>
    public interface IFunctionalTestsAfterAdjustmentsTestChapterFactory : IFunctionalTestsAfterAdjustmentsBaseTestChapterFactory
    {
    }
}
