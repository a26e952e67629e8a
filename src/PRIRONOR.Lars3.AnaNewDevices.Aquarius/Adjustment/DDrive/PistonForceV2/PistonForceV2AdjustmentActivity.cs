/*
 * Defines the second-version D-Drive piston force adjustment as a checklist test activity. It
 * binds the shared checklist test base to the D-Drive module type and the PistonForceV2Adjustment
 * test, and hands the injected adjustment list and the device, DSM, module-manager, executor,
 * tool-data, event and record services straight to the base constructor. Beyond these overrides
 * and the constructor, all behavior comes from ChecklistTestBaseActivity.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonForceV2
{
    public class PistonForceV2AdjustmentActivity : ChecklistTestBaseActivity
    {
        /// <summary>
        /// A text ID, not the text itself; the same PistonForceAdjustmentTitle key is the display
        /// name of AquariusTest.PistonForceV2Adjustment.
        /// </summary>
        public override string ActivityNameTextId => "Aquarius:PistonForceAdjustmentTitle";
        protected override ModuleType ModuleType => ModuleType.DDrive;
        /// <summary>
        /// Reports PistonForceV2Adjustment as its test type, matching the single item in
        /// PistonForceV2AdjustmentList.
        /// </summary>
        protected override AquariusTest TestType => AquariusTest.PistonForceV2Adjustment;

        /// <summary>
        /// The narrower IPistonForceV2AdjustmentList parameter decides which test list a container
        /// hands to this activity.
        /// </summary>
        public PistonForceV2AdjustmentActivity(IPistonForceV2AdjustmentList adjustmentList, ICore core, DSM.Arm.V1.IArmService armService,
            IDeviceCommunication deviceCommunication, IFunctionalTestDefinedModuleManager moduleManager,
            IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor,
            IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier, Record.IRecordService recordService)
            : base(adjustmentList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor,
                functionalTestToolDataList, eventNotifier, recordService)
        {
        }
    }
}
