/*
 * Preventive-maintenance variant of the preparation checklist: it reuses PreparationActivity's
 * rights check and finish flow, but reads a different rights node and shows four option-less
 * items, A) to D), in place of the base two.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Preparation
{
    public class PmPreparationActivity : PreparationActivity
    {
        public PmPreparationActivity(ICore core, IArmService armService, IRecordService recordService) : base(core, armService, recordService)
        {
        }

        protected override string UserRightsNode
        {
            get { return "DRM/ApplicationSettings/Application/View1/ServiceDocument115"; }
        }

        /// <summary>
        /// Replaces the base items entirely rather than adding to them; none has options, so none
        /// reaches the record or report tables.
        /// </summary>
        protected override void OnReset()
        {
            _items = new[] {new ChecklistItem("A)", "TalkToCustomer", "InMotion:TalkToCustomer", System.Array.Empty<IChecklistItemOption>()),
                new ChecklistItem("B)", "InformTheCustomer", "InMotion:InformTheCustomer", System.Array.Empty<IChecklistItemOption>()),
                new ChecklistItem("C)", "PrepareWearParts", "InMotion:PrepareWearParts", System.Array.Empty<IChecklistItemOption>()),
                new ChecklistItem("D)", "EnsureCleaningServicePrepared", "InMotion:EnsureCleaningServicePrepared", System.Array.Empty<IChecklistItemOption>())};
        }
    }
}
