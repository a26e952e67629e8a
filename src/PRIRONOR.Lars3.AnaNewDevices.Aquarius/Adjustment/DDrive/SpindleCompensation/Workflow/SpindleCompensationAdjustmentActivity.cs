using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.SpindleCompensation.Workflow
{
    /// <summary>
    /// The spindle compensation of a dDrive adjustment of firmware before version 2: the technician enters the adjustment
    /// value of each dDrive defined for the workflow, which is written to the device.
    /// </summary>
    public class SpindleCompensationAdjustmentActivity : ModifyModuleDataWorkflowBaseActivity
    {
        protected override ModuleType ModuleType => ModuleType.DDrive;

        public override string ActivityNameTextId => "Aquarius:SpindleCompensationTitle";

        public SpindleCompensationAdjustmentActivity(ISpindleCompensationAdjustmentProperties propertyList, IConnectedModuleManager connectedModuleManager,
            IFunctionalTestDefinedModuleManager moduleManager, ICore core, IDeviceCommunication deviceCommunication,
            IRecordService recordService, IArmService armService)
            : base(propertyList, connectedModuleManager, moduleManager, core, deviceCommunication, recordService, armService)
        {
        }
    }
}
