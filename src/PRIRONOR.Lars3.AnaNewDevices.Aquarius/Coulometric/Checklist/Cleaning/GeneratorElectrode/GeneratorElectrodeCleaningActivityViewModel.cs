/*
 * View model for the electrode cleaning step. It takes the cleaning activity and a media manager
 * and passes both to the shared checklist view model, overriding only the instruction text and a
 * fixed manual key string.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.Cleaning.GeneratorElectrode
{
    public class GeneratorElectrodeCleaningActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.ModulesCleaningInstruction;

        protected override string ChecklistServiceManualNumber => "CleaningSopLink";

        public GeneratorElectrodeCleaningActivityViewModel(
            GeneratorElectrodeCleaningActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
        }
    }
}
