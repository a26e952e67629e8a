/*
 * Specializes the shared module-counters activity for the DPump module. It overrides only the
 * module type and the title text ID. The DPump counters list and every service go to the
 * ModuleCountersBaseActivity constructor unchanged.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DPump.SetCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.SetCounters.DPump
{
    public class WorkflowSetCountersActivity : ModuleCountersBaseActivity
    {
        /// <summary>
        /// Selects DPump as the module kind the base activity works with. Apart from this, the
        /// title and the counters interface, the class matches its DDrive counterpart.
        /// </summary>
        protected override ModuleType ModuleType => ModuleType.DPump;
        public override string ActivityNameTextId => AquariusText.DPumpSetResetCountersTitle;

        public WorkflowSetCountersActivity(IDPumpCounters propertyList, IConnectedModuleManager connectedModuleManager,
            IFunctionalTestDefinedModuleManager moduleManager, ICore core, IDeviceCommunication deviceCommunication,
            IRecordService recordService, IArmService armService) : base(propertyList, connectedModuleManager,
            moduleManager, core, deviceCommunication, recordService, armService)
        {
        }
    }
}
