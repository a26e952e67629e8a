/*
 * Exposes a ClosingStepsRemarkActivity's instruction and titles to a view, and opens its media
 * document through the media manager. Link and HasLink read MediaDocumentNumber from the activity
 * on every call, so they follow whichever configuration the activity currently holds.
 */
using Prism.Commands;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark
{
    public class ClosingStepsRemarkActivityViewModel : ChecklistActivityViewModel
    {
        private readonly ClosingStepsRemarkActivity _activity;
        private readonly IMediaManager _mediaManager;
        public DelegateCommand LinkCommand { get; }

        public ClosingStepsRemarkActivityViewModel(ClosingStepsRemarkActivity activity, IMediaManager mediaManager)
            : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            LinkCommand = new DelegateCommand(Link);
        }

        public override Style.Controls.Instruction Instruction
        {
            // Delegates to the activity's method, which throws outside Started, ReadyToFinish and
            // Finished.
            get { return _activity.Instruction(); }
        }

        public string InstructionsTitle
        {
            get { return _activity.InstructionsTitle; }
        }

        public string MediaInstructionTitle
        {
            get { return _activity.MediaInstructionTitle; }
        }

        private void Link()
        {
            _mediaManager.OpenDocument(_activity.MediaDocumentNumber);
        }

        public bool HasLink
        {
            get { return _mediaManager.IsDocumentAvailable(_activity.MediaDocumentNumber); }
        }
    }
}
