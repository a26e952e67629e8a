/*
 * Supplies the system overview for the single-module functional test. It adds no members of its
 * own and hands the functional-test module list, core, arm service, connected module manager,
 * device communication and firmware checker unchanged to SingleModuleSystemOverviewBase, so all
 * its behaviour comes from that base.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.DefineModules.Data
{
    public class SingleFunctionalTestSystemOverview : SingleModuleSystemOverviewBase, ISingleFunctionalTestSystemOverview
    {
        public SingleFunctionalTestSystemOverview(ISingleModuleFunctionalTestModuleList moduleList, ICore core, 
            IArmService armService,
            IConnectedModuleManager moduleManager,
            IDeviceCommunication deviceCommunication, IFirmwareChecker firmwareChecker)
            : base(moduleList, core, armService, moduleManager, deviceCommunication, firmwareChecker)
        {
        }
    }
}
