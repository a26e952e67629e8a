/*
 * Specializes the checklist test activity for the terminal module, with the TerminalV2 test type
 * and its title text id. Its single connected module manager fills both module manager slots of
 * ChecklistTestBaseActivity. No tool data list or manual checklist is passed, so the base receives
 * null for both.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.TerminalV2
{
    public abstract class TerminalV2TestBaseActivity : ChecklistTestBaseActivity
    {
        public override string ActivityNameTextId => "Aquarius:TerminalTitle";

        protected override ModuleType ModuleType => ModuleType.Terminal;
        protected override AquariusTest TestType => AquariusTest.TerminalV2;

        public TerminalV2TestBaseActivity(ITerminalV2TestBaseList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication,
            IConnectedModuleManager moduleManager, IMethodExecutor methodExecutor,
            IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, moduleManager, methodExecutor, null, eventNotifier, recordService, null)
        {
        }
    }
}
