using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.DPump;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DPump
{
    /// <summary>
    /// The cleaning of the dPump as a step of the maintenance workflow: one checklist per dPump defined
    /// for the workflow (the connected ones when none are defined). Its report section
    /// ("DPumpCleaning") is where the maintenance report looks for it.
    /// </summary>
    public class DPumpWorkflowCleaningActivity : AquariusModuleChecklistBaseActivity
    {
        public override string Name => AquariusText.DPumpCleaningTitle;

        public override ModuleType ModuleType => ModuleType.DPump;

        protected override string SectionId => "DPumpCleaning";

        protected override string SectionTitle => "";

        public DPumpWorkflowCleaningActivity(IDPumpCleaningList checklist, ICore core, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IRecordService recordService, IArmService armService)
            : base(checklist, core, deviceCommunication, moduleManager, recordService, armService)
        {
        }
    }
}
