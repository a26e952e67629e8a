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

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.MainDevice.Workflow
{
    /// <summary>
    /// The titrator (main device) functional test as a step of the maintenance and functional-test workflows, on the
    /// modules defined for the workflow (see MainDeviceWorkflowTestList for the tests).
    /// </summary>
    public class MainDeviceWorkflowTestActivity : ChecklistTestBaseActivity
    {
        public override string ActivityNameTextId => "Aquarius:EvaTitle";

        protected override ModuleType ModuleType => ModuleType.Eva;

        protected override AquariusTest TestType => AquariusTest.MainDeviceFunctionalTest;

        public MainDeviceWorkflowTestActivity(IMainDeviceWorkflowTestList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor,
            IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, functionalTestToolDataList, eventNotifier, recordService, null)
        {
        }
    }
}
