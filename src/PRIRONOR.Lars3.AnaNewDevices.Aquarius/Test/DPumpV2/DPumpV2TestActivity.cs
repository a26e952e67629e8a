/*
 * Checklist test activity for a DPump module: it names the activity text, the module type and the
 * AquariusTest value that ChecklistTestBaseActivity works with, and otherwise relies entirely on
 * that base.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DPumpV2
{
    public class DPumpV2TestActivity : ChecklistTestBaseActivity
    {
        public override string ActivityNameTextId => "Aquarius:DPumpKfTitle";

        protected override ModuleType ModuleType => ModuleType.DPump;

        protected override AquariusTest TestType => AquariusTest.DPumpFunctionalTest;

        /// <summary>
        /// Null goes in the functional-test-tool data and manual-checklist slots, so this activity
        /// has neither tool data nor a manual inspection list; unlike the burette activities it
        /// takes no IBuretteChecklist.
        /// </summary>
        public DPumpV2TestActivity(IDPumpV2TestList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication, IFunctionalTestDefinedModuleManager moduleManager, IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor, IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, null, eventNotifier, recordService, null)
        {
        }
    }
}
