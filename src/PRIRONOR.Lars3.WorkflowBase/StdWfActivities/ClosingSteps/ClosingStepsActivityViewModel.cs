/*
 * Adds a service manual link to the closing steps checklist view model. Link opens the document
 * under a fixed key through the media manager, and HasLink reports whether that same key is
 * available. Instruction returns the same closing steps text for Started, ReadyToFinish and
 * Finished, and throws for any other state.
 */
using Prism.Commands;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using System;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingSteps
{
    public class ClosingStepsActivityViewModel : ChecklistActivityViewModel
    {
        private readonly ClosingStepsActivity _activity;
        private readonly IMediaManager _mediaManager;

        public DelegateCommand LinkCommand { get; }

        public ClosingStepsActivityViewModel(ClosingStepsActivity activity, IMediaManager mediaManager)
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
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finished:
                        return new Instruction(WorkflowBaseText.ClosingStepsInstruction, WorkflowBaseText.ClickFinishInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void Link()
        {
            _mediaManager.OpenDocument("ServiceManualDocumentNumber");
        }

        public bool HasLink
        {
            // The media manager is asked on every read; nothing here raises a change notification
            // for it.
            get { return _mediaManager.IsDocumentAvailable("ServiceManualDocumentNumber"); }
        }
    }
}
