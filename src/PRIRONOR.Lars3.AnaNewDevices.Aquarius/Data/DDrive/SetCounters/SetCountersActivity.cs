using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DDrive.SetCounters
{
    /// <summary>
    /// Sets or resets the counters of the dDrives.
    /// </summary>
    public class SetCountersActivity : ModuleCountersBaseActivity
    {
        /// <inheritdoc/>
        protected override ModuleType ModuleType => ModuleType.DDrive;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetCountersActivity"/> class.
        /// </summary>
        public SetCountersActivity(IDDriveCounters propertyList, IConnectedModuleManager connectedModuleManager,
            IFunctionalTestDefinedModuleManager moduleManager, ICore core, IDeviceCommunication deviceCommunication,
            IRecordService recordService, IArmService armService)
            : base(propertyList, connectedModuleManager, moduleManager, core, deviceCommunication, recordService, armService)
        {
        }
    }
}
