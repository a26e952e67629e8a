/*
 * Specializes the checklist test activity for the burette module. It sets the title text id, the
 * module type and the functional test type. Every constructor dependency passes unchanged to
 * ChecklistTestBaseActivity, with the burette checklist as the manual checklist. All test flow
 * stays in the base class; this class only fixes which module and test that flow works with.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Burette
{
    public abstract class BuretteTestBaseActivity : ChecklistTestBaseActivity
    {
        public override string ActivityNameTextId => "Aquarius:BuretteTitle";

        protected override ModuleType ModuleType => ModuleType.Burette;
        protected override AquariusTest TestType => AquariusTest.BuretteFunctionalTest;

        /// <summary>
        /// The test list and checklist are typed as burette interfaces, so only burette lists and
        /// checklists can be injected here.
        /// </summary>
        public BuretteTestBaseActivity(IBuretteTestBaseList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication,
            IAquariusBaseModuleManager moduleManager, IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor, IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier, IRecordService recordService, 
            IBuretteChecklist manualChecklist)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, functionalTestToolDataList, eventNotifier, recordService, manualChecklist)
        {
        }
    }
}
