using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.Burette;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.Burette
{
    /// <summary>
    /// The cleaning of the burette as a step of the maintenance workflow: one checklist per burette defined
    /// for the workflow (the connected ones when none are defined). Its report section
    /// ("BuretteCleaning") is where the maintenance report looks for it.
    /// </summary>
    public class BuretteWorkflowCleaningActivity : AquariusModuleChecklistBaseActivity
    {
        public override string Name => AquariusText.BuretteCleaningTitle;

        public override ModuleType ModuleType => ModuleType.Burette;

        protected override string SectionId => "BuretteCleaning";

        protected override string SectionTitle => "";

        public BuretteWorkflowCleaningActivity(IBuretteCleaningList checklist, ICore core, IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager, IRecordService recordService, IArmService armService)
            : base(checklist, core, deviceCommunication, moduleManager, recordService, armService)
        {
        }
    }
}
