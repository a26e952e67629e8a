using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    /// <summary>
    /// Maintenance report of a single module: the maintenance report, with the defined module as a
    /// single-module module.
    /// </summary>
    public class AquariusSingleModuleMaintenanceReport : AquariusMaintenanceBaseReport
    {
        public AquariusSingleModuleMaintenanceReport(ICustomerReport customerReport, string deviceName = "")
            : base(customerReport, deviceName)
        {
        }

        protected override IAquariusModule GetAquariusModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion)
        {
            return new SingleModuleFunctionalTestModule(moduleType, modelName, serialNumber, softwareVersion);
        }

        /// <summary>
        /// The module is tested once (no next steps split the tests as found and as left): its test
        /// tables keep the rows of that test.
        /// </summary>
        protected override bool HasAsFoundFunctionalTestsColumn(string tableId)
        {
            return false;
        }

        protected override bool HasAsFoundFunctionalTests(string tableId)
        {
            return false;
        }
    }
}
