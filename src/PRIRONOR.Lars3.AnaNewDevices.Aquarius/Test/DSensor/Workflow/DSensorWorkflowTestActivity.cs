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

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DSensor.Workflow
{
    /// <summary>
    /// The dSens sensor functional test as a step of the maintenance and functional-test workflows, on the
    /// modules defined for the workflow (see DSensorWorkflowTestList for the tests).
    /// </summary>
    public class DSensorWorkflowTestActivity : ChecklistTestBaseActivity
    {
        public override string ActivityNameTextId => "Aquarius:DSensTitle";

        protected override ModuleType ModuleType => ModuleType.DSens;

        protected override AquariusTest TestType => AquariusTest.DSensFunctionalTest;

        public DSensorWorkflowTestActivity(IDSensorWorkflowTestList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor,
            IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, functionalTestToolDataList, eventNotifier, recordService, null)
        {
        }
    }
}
