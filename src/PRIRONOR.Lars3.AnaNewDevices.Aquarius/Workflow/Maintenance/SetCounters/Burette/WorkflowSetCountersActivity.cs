using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.SetCounters.Burette
{
    /// <summary>
    /// Sets or resets the counters of the burettes defined for the maintenance workflow.
    /// </summary>
    public class WorkflowSetCountersActivity : ModuleCountersBaseActivity
    {
        protected override ModuleType ModuleType => ModuleType.Burette;

        public override string ActivityNameTextId => "Aquarius:BuretteSetResetCountersTitle";

        public WorkflowSetCountersActivity(IBuretteCounters propertyList, IConnectedModuleManager connectedModuleManager,
            IFunctionalTestDefinedModuleManager moduleManager, ICore core, IDeviceCommunication deviceCommunication,
            IRecordService recordService, IArmService armService)
            : base(propertyList, connectedModuleManager, moduleManager, core, deviceCommunication, recordService, armService)
        {
        }
    }
}
