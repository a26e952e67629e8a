/*
 * View model for the electrode visual-checks step; it forwards its activity and media manager to
 * the shared base and overrides the instruction text and manual key.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.VisualChecks.GeneratorElectrode
{
    public class GeneratorElectrodeVisualChecksActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.ModulesVisualChecksInstruction;

        protected override string ChecklistServiceManualNumber => "MaintenancePreparationInstruction";

        /// <summary>
        /// This property is public, unlike the protected overrides, so the work-instruction text
        /// can be read from outside the class.
        /// </summary>
        public string ServiceManualText => AquariusText.PmWorkInstruction;

        public GeneratorElectrodeVisualChecksActivityViewModel(
            GeneratorElectrodeVisualChecksActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
        }
    }
}
