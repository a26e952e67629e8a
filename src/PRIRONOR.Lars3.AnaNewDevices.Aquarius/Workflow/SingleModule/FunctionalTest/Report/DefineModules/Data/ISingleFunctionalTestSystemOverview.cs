using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.DefineModules.Data
{
    /// <summary>
    /// The modules offered for the functional test report of a single module.
    /// </summary>
    public interface ISingleFunctionalTestSystemOverview : ISingleModuleSystemOverviewBase
    {
    }
}
