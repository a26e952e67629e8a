using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.DDrive
{
    /// <summary>
    /// Base for dDrive functional test activities; it fixes the module type and test type the
    /// checklist base uses, so subclasses only supply their test list and checklist.
    /// </summary>
    public abstract class DDriveTestBaseActivity : ChecklistTestBaseActivity
    {
        /// <inheritdoc/>
        public override string ActivityNameTextId => "Aquarius:DDrivesTitle";

        /// <inheritdoc/>
        protected override ModuleType ModuleType => ModuleType.DDrive;

        /// <inheritdoc/>
        protected override AquariusTest TestType => AquariusTest.DDriveFunctionalTest;

        /// <summary>
        /// The dDrive checklist is passed on as the manual checklist.
        /// </summary>
        protected DDriveTestBaseActivity(IDDriveTestBaseList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication,
            IAquariusBaseModuleManager moduleManager, IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor,
            IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier, IRecordService recordService,
            IDDriveChecklist manualChecklist)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, functionalTestToolDataList, eventNotifier, recordService, manualChecklist)
        {
        }
    }
}
