/*
 * Burette test activity for a module reached through the connected-module manager. All behaviour
 * lives in BuretteTestBaseActivity, and this class only chooses which services feed it.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Burette;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette
{
    public class BuretteTestActivity : BuretteTestBaseActivity
    {
        /// <summary>
        /// The one connected-module manager is passed in both manager slots of the base
        /// constructor, whereas the workflow variant gives a separate defined-module manager in the
        /// first.
        /// </summary>
        public BuretteTestActivity(IBuretteTestList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication, IConnectedModuleManager moduleManager, IMethodExecutor methodExecutor, IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier, IRecordService recordService, IBuretteChecklist manualChecklist)
            : base(testList, core, armService, deviceCommunication, moduleManager, moduleManager, methodExecutor, functionalTestToolDataList, eventNotifier, recordService, manualChecklist)
        {
        }
    }
}
