using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.DefineModules.Data
{
    /// <summary>
    /// The module types a single module functional test report can be made for.
    /// </summary>
    public interface ISingleModuleFunctionalTestModuleList : ISingleModuleFunctionalTestModuleBaseList
    {
    }
}
