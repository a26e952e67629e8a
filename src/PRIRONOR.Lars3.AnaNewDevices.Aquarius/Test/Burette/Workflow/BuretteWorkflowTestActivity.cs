/*
 * Burette test activity for the workflow path. It hands BuretteTestBaseActivity a functional-test
 * defined-module manager alongside the connected-module manager, plus the workflow test list, and
 * adds no behaviour of its own.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Burette;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette.Workflow
{
    public class BuretteWorkflowTestActivity : BuretteTestBaseActivity
    {
        /// <summary>
        /// Apart from the list interface, only the first manager argument differs from
        /// BuretteTestActivity, which passes its connected manager in both places.
        /// </summary>
        public BuretteWorkflowTestActivity(IBuretteWorkflowTestList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication, IFunctionalTestDefinedModuleManager moduleManager, IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor, IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier, IRecordService recordService, IBuretteChecklist manualChecklist)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, functionalTestToolDataList, eventNotifier, recordService, manualChecklist)
        { }
    }
}
