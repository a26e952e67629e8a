using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DDrive
{
    /// <summary>
    /// The cleaning of the dDrive as a step of the maintenance workflow: one checklist per dDrive defined
    /// for the workflow (the connected ones when none are defined). Its report section
    /// ("DDriveCleaning") is where the maintenance report looks for it.
    /// </summary>
    public class DDriveWorkflowCleaningActivity : AquariusModuleChecklistBaseActivity
    {
        public override string Name => AquariusText.DDriveCleaningTitle;

        public override ModuleType ModuleType => ModuleType.DDrive;

        protected override string SectionId => "DDriveCleaning";

        protected override string SectionTitle => "";

        public DDriveWorkflowCleaningActivity(IDDriveCleaningList checklist, ICore core, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IRecordService recordService, IArmService armService)
            : base(checklist, core, deviceCommunication, moduleManager, recordService, armService)
        {
        }
    }
}
