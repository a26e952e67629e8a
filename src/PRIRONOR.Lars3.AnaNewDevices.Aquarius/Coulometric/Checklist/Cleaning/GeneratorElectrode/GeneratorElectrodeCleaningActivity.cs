/*
 * Defines the cleaning checklist step for the generator electrode module as a thin subclass of the
 * shared module-checklist activity. It supplies only identity values: a display name, the module
 * type, a section id and an empty section title. The constructor forwards the electrode-specific
 * checklist and the other services to the base.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.Cleaning.GeneratorElectrode
{
    public class GeneratorElectrodeCleaningActivity : AquariusModuleChecklistBaseActivity
    {
        public override string Name => AquariusText.GeneratorElectrodeCleaningTitle;

        public override ModuleType ModuleType => ModuleType.GeneratorElectrode;

        protected override string SectionId => "GeneratorElectrodeCleaning";

        protected override string SectionTitle => "";

        /// <summary>
        /// Requiring IGeneratorElectrodeCleaningList rather than a general list type ties this
        /// activity to the electrode cleaning list at compile time.
        /// </summary>
        public GeneratorElectrodeCleaningActivity(IGeneratorElectrodeCleaningList checklist,
            ICore core, IDeviceCommunication deviceCommunication, IFunctionalTestDefinedModuleManager moduleManager,
            IRecordService recordService, IArmService armService) :
            base(checklist, core, deviceCommunication, moduleManager, recordService, armService)
        {
        }
    }
}
