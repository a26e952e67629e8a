/*
 * Links the visual checks activity to the view: the instruction follows the activity state, and a
 * link command opens a procedure document through the media manager. It uses the same instruction
 * text and document key as the cleaning view model.
 */
using Prism.Commands;

using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Checklist.VisualChecks
{
    public class VisualChecksActivityViewModel : ChecklistActivityViewModel
    {
        private readonly VisualChecksActivity _activity;
        private readonly IMediaManager _mediaManager;
        public DelegateCommand LinkCommand { get; }


        public VisualChecksActivityViewModel(VisualChecksActivity activity, IMediaManager mediaManager)
            : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            // Created without a can-execute predicate, so the command is always enabled; HasLink
            // tells whether the document exists.
            LinkCommand = new DelegateCommand(Link);
        }

        public override Instruction Instruction
        {
            get
            {
                // Started, ReadyToFinish and Finishing give one and the same instruction. Any
                // other state makes the getter throw ArgumentOutOfRangeException.
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                        return new Instruction(CellulaText.CleaningInstruction, Text.ClickFinishInstruction);
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finishing:
                        return new Instruction(CellulaText.CleaningInstruction, Text.ClickFinishInstruction);
                }

                throw new System.ArgumentOutOfRangeException();
            }
        }

        private void Link()
        {
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
