using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDrive.Workflow
{
    /// <summary>
    /// The dDrive functional test of the workflows for firmware before version 2 (move piston,
    /// piston force, burette RFID, piston stroke; see DDriveWorkflowTestList), on the dDrives
    /// defined for the workflow.
    /// </summary>
    public class DDriveWorkflowTestActivity : DDriveTestBaseActivity
    {
        public DDriveWorkflowTestActivity(IDDriveWorkflowTestList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor,
            IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier, IRecordService recordService, IDDriveChecklist manualChecklist)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, functionalTestToolDataList, eventNotifier, recordService, manualChecklist)
        {
        }
    }
}
