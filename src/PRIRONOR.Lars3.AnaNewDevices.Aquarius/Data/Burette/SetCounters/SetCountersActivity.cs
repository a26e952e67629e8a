/*
 * Binds the shared module counters activity to the burette by passing the burette counter list,
 * both the connected and the functional-test module managers, and the device, record and ARM
 * services to the base class. Its only own member returns the burette module type.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetCounters
{
    public class SetCountersActivity : ModuleCountersBaseActivity
    {
        protected override ModuleType ModuleType => ModuleType.Burette;
        public SetCountersActivity(IBuretteCounters propertyList,
            IConnectedModuleManager connectedModuleManager,
            IFunctionalTestDefinedModuleManager moduleManager, ICore core,
            IDeviceCommunication deviceCommunication, IRecordService recordService,
            IArmService armService) : base(propertyList, connectedModuleManager,
            moduleManager, core,
            deviceCommunication, recordService, armService)
        {
        }
    }
}
