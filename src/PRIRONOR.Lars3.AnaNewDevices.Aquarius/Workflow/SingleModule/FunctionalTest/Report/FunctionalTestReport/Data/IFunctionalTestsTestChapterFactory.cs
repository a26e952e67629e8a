using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.FunctionalTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.FunctionalTestReport.Data
{
    /// <summary>
    /// Builds the chapters of the single module functional tests.
    /// </summary>
    public interface IFunctionalTestsTestChapterFactory : IFunctionalTestsBaseTestChapterFactory
    {
    }
}
