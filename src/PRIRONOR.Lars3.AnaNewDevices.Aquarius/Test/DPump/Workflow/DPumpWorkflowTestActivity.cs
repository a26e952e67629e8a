using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DPumpV2;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DPump.Workflow
{
    /// <summary>
    /// The dPump functional test of the workflows for firmware before version 2. The dPump has one
    /// test method on every firmware (fill and drain, AquariusConstants.MethodName), so this is the
    /// version 2 test under the name the chapter factories use for older firmware; its view model
    /// and view are those of DPumpV2TestActivity.
    /// </summary>
    public class DPumpWorkflowTestActivity : DPumpV2TestActivity
    {
        public DPumpWorkflowTestActivity(IDPumpV2TestList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor,
            IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, eventNotifier, recordService)
        {
        }
    }
}
