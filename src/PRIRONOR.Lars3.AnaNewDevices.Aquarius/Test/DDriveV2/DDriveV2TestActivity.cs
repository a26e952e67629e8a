/*
 * Links the V2 drive test list to the shared drive test base activity, which runs the test. This
 * class only fixes, through its constructor parameter types, which test list and which manual
 * checklist are supplied.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDriveV2
{
    /// <summary>
    /// Drive test for the V2 list. It reuses the drive base activity and passes both module
    /// managers and the manual drive checklist through unchanged.
    /// </summary>
    public class DDriveV2TestActivity : DDriveTestBaseActivity
    {
        /// <summary>
        /// The defined-module manager and the connected module manager arrive as separate arguments
        /// and are passed on in that order. This lets the modules defined for the functional test
        /// differ from the hardware that is connected. The single-module burette activity is
        /// different: it passes one manager in both places. The tool data list and the manual
        /// checklist are forwarded as given, whereas the dosing pump test passes null for both.
        /// </summary>
        public DDriveV2TestActivity(IDDriveV2TestList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication, IFunctionalTestDefinedModuleManager moduleManager, IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor, IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier, IRecordService recordService, IDDriveChecklist manualChecklist)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, functionalTestToolDataList, eventNotifier, recordService, manualChecklist)
        {
        }
    }
}
