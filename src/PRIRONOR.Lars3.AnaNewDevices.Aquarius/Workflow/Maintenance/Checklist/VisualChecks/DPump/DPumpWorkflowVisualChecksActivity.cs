using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DPump
{
    /// <summary>
    /// The visual checks of the dPump as a step of the maintenance workflow: one checklist per dPump defined
    /// for the workflow (the connected ones when none are defined). Its report section
    /// ("DPumpVisualChecks") is where the maintenance report looks for it.
    /// </summary>
    public class DPumpWorkflowVisualChecksActivity : AquariusModuleChecklistBaseActivity
    {
        public override string Name => AquariusText.DPumpVisualChecksTitle;

        public override ModuleType ModuleType => ModuleType.DPump;

        protected override string SectionId => "DPumpVisualChecks";

        protected override string SectionTitle => "";

        public DPumpWorkflowVisualChecksActivity(IDPumpVisualChecksList checklist, ICore core, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IRecordService recordService, IArmService armService)
            : base(checklist, core, deviceCommunication, moduleManager, recordService, armService)
        {
        }
    }
}
