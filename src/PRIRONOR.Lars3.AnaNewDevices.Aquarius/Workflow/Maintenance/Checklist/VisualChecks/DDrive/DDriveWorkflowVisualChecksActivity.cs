using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DDrive
{
    /// <summary>
    /// The visual checks of the dDrive as a step of the maintenance workflow: one checklist per dDrive defined
    /// for the workflow (the connected ones when none are defined). Its report section
    /// ("DDriveVisualChecks") is where the maintenance report looks for it.
    /// </summary>
    public class DDriveWorkflowVisualChecksActivity : AquariusModuleChecklistBaseActivity
    {
        public override string Name => AquariusText.DDriveVisualChecksTitle;

        public override ModuleType ModuleType => ModuleType.DDrive;

        protected override string SectionId => "DDriveVisualChecks";

        protected override string SectionTitle => "";

        public DDriveWorkflowVisualChecksActivity(IDDriveVisualChecksList checklist, ICore core, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IRecordService recordService, IArmService armService)
            : base(checklist, core, deviceCommunication, moduleManager, recordService, armService)
        {
        }
    }
}
