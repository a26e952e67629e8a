using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.Burette
{
    /// <summary>
    /// The visual checks of the burette as a step of the maintenance workflow: one checklist per burette defined
    /// for the workflow (the connected ones when none are defined). Its report section
    /// ("BuretteVisualChecks") is where the maintenance report looks for it.
    /// </summary>
    public class BuretteWorkflowVisualChecksActivity : AquariusModuleChecklistBaseActivity
    {
        public override string Name => AquariusText.BuretteVisualChecksTitle;

        public override ModuleType ModuleType => ModuleType.Burette;

        protected override string SectionId => "BuretteVisualChecks";

        protected override string SectionTitle => "";

        public BuretteWorkflowVisualChecksActivity(IBuretteVisualChecksList checklist, ICore core, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IRecordService recordService, IArmService armService)
            : base(checklist, core, deviceCommunication, moduleManager, recordService, armService)
        {
        }
    }
}
