using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DSens
{
    /// <summary>
    /// The visual checks of the dSens sensor as a step of the maintenance workflow: one checklist per dSens sensor defined
    /// for the workflow (the connected ones when none are defined). Its report section
    /// ("DSensVisualChecks") is where the maintenance report looks for it.
    /// </summary>
    public class DSensWorkflowVisualChecksActivity : AquariusModuleChecklistBaseActivity
    {
        public override string Name => AquariusText.DSensVisualChecksTitle;

        public override ModuleType ModuleType => ModuleType.DSens;

        protected override string SectionId => "DSensVisualChecks";

        protected override string SectionTitle => "";

        public DSensWorkflowVisualChecksActivity(IDSensVisualChecksList checklist, ICore core, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IRecordService recordService, IArmService armService)
            : base(checklist, core, deviceCommunication, moduleManager, recordService, armService)
        {
        }
    }
}
