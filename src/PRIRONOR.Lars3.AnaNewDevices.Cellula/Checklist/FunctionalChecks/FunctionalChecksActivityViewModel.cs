/*
 * Links the operational checks activity to the view: it picks an instruction from the activity
 * state and opens a procedure document through the media manager. The instruction text and the
 * document key are the same ones the cleaning view model uses.
 */
using Prism.Commands;

using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Checklist.FunctionalChecks
{
    public class FunctionalChecksActivityViewModel : ChecklistActivityViewModel
    {
        private readonly FunctionalChecksActivity _activity;
        private readonly IMediaManager _mediaManager;
        public DelegateCommand LinkCommand { get; }

        public FunctionalChecksActivityViewModel(FunctionalChecksActivity activity, IMediaManager mediaManager)
            : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            LinkCommand = new DelegateCommand(Link);
        }

        public override Instruction Instruction
        {
            get
            {
                // Started, ReadyToFinish and Finishing return the same instruction. Any other
                // state throws ArgumentOutOfRangeException when the property is read.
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

        /// <summary>
        /// True when the document that Link would open is available, since both use the same key.
        /// </summary>
        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
