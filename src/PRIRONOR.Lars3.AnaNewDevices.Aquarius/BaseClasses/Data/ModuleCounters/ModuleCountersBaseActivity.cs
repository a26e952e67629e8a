/*
 * Provides the shared Execute step for module counter workflows. It runs the inherited
 * modify-module-data workflow to its end, then reads the inherited State to decide whether to
 * complete. It keeps no state of its own.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData.Workflow;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Defined;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters
{
    /// <summary>
    /// Module counters workflow that completes the activity when it reaches ReadyToFinish.
    /// </summary>
    public abstract class ModuleCountersBaseActivity : ModifyModuleDataWorkflowBaseActivity
    {
        public override string ActivityNameTextId => "Aquarius:SetResetCountersTitle";

        /// <summary>
        /// All seven dependencies go unchanged to the base workflow, and nothing is checked or
        /// stored here.
        /// </summary>
        public ModuleCountersBaseActivity(IDeviceProperties propertyList, IConnectedModuleManager connectedModuleManager, IDefinedBaseModuleManager moduleManager, ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
            : base(propertyList, connectedModuleManager, moduleManager, core, deviceCommunication, recordService, armService)
        {
        }

        public override async Task Execute()
        {
            // Awaited first, because State is read only after the base workflow has run its steps.
            await base.Execute();
            // Only ReadyToFinish completes the activity; other end states leave it open for the
            // user.
            if(State == ModifyMultipleDataState.ReadyToFinish)
            {
                // Reached at most once per Execute call.
                RaiseCompleted();
            }
        }
    }
}
