using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.MainDevice
{
    /// <summary>
    /// The cleaning of the titrator (main device) as a step of the maintenance workflow: one checklist per titrator (main device) defined
    /// for the workflow (the connected ones when none are defined). Its report section
    /// ("MainDeviceCleaning") is where the maintenance report looks for it.
    /// </summary>
    public class MainDeviceWorkflowCleaningActivity : AquariusModuleChecklistBaseActivity
    {
        public override string Name => AquariusText.MainDeviceCleaningTitle;

        public override ModuleType ModuleType => ModuleType.Eva;

        protected override string SectionId => "MainDeviceCleaning";

        protected override string SectionTitle => "";

        public MainDeviceWorkflowCleaningActivity(IMainDeviceCleaningList checklist, ICore core, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IRecordService recordService, IArmService armService)
            : base(checklist, core, deviceCommunication, moduleManager, recordService, armService)
        {
        }
    }
}
