using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.SpindleCompensationV2
{
    /// <summary>
    /// Adjusts the spindle compensation of a dDrive (firmware version 2 and later) by its device method, on the modules defined for the workflow; a step of
    /// the adjustments chapter of the maintenance workflow.
    /// </summary>
    public class SpindleCompensationV2AdjustmentActivity : ChecklistTestBaseActivity
    {
        public override string ActivityNameTextId => "Aquarius:SpindleCompensationV2Title";

        protected override ModuleType ModuleType => ModuleType.DDrive;

        protected override AquariusTest TestType => AquariusTest.SpindleCompensationV2Adjustment;

        public SpindleCompensationV2AdjustmentActivity(ISpindleCompensationV2AdjustmentList adjustmentList, ICore core, IArmService armService,
            IDeviceCommunication deviceCommunication, IFunctionalTestDefinedModuleManager moduleManager,
            IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor,
            IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier, IRecordService recordService)
            : base(adjustmentList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor,
                functionalTestToolDataList, eventNotifier, recordService)
        {
        }
    }
}
