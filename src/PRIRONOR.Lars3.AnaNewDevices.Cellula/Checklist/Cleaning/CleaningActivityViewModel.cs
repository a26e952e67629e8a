/*
 * Links the cleaning activity to the view: it picks the instruction from the activity's state and
 * opens a procedure document through the media manager. Link and HasLink use the same document
 * key, so HasLink reports whether the document Link opens is available.
 */
using System;
using Prism.Commands;

using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Checklist.Cleaning
{
    public class CleaningActivityViewModel : ChecklistActivityViewModel
    {
        private readonly CleaningActivity _activity;
        private readonly IMediaManager _mediaManager;
        public DelegateCommand LinkCommand { get; }

        public CleaningActivityViewModel(CleaningActivity activity, IMediaManager mediaManager)
            : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            // Created without a can-execute predicate, so the command is always enabled.
            LinkCommand = new DelegateCommand(Link);
        }

        public override Instruction Instruction
        {
            get
            {
                // Started, ReadyToFinish and Finishing all give the same cleaning instruction with
                // the finish hint. Any other state throws ArgumentOutOfRangeException.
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
