/*
 * A view model over a PreparationActivity that exposes its instruction and titles, plus a command
 * that opens the activity's media document through the media manager.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.Preparation {
    public class PreparationActivityViewModel : ChecklistActivityViewModel {
        private readonly PreparationActivity _activity;
        private readonly IMediaManager _mediaManager;

        public DelegateCommand LinkCommand { get; }

        public PreparationActivityViewModel(PreparationActivity activity, IMediaManager mediaManager) : base(activity) {
            _activity = activity;
            _mediaManager = mediaManager;
            LinkCommand = new DelegateCommand(Link);
        }

        /// <summary>
        /// Calls the activity's Instruction() on every read, so any exception it throws for the
        /// current state reaches the caller of this property.
        /// </summary>
        public override Instruction Instruction => _activity.Instruction();

        public string InstructionsTitle => _activity.InstructionsTitle;

        public string MediaInstructionTitle => _activity.MediaInstructionTitle;

        private void Link() {
            _mediaManager.OpenDocument(_activity.MediaDocumentNumber);
        }

        /// <summary>
        /// Asks the media manager on every read, using the document number from the activity's
        /// current configuration.
        /// </summary>
        public bool HasLink => _mediaManager.IsDocumentAvailable(_activity.MediaDocumentNumber);
    }
}
