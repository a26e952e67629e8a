/*
 * Presents the result-only adjustment activity to the view: it gives one fixed instruction for
 * each known activity state and two commands that open a service manual and a maintenance SOP
 * through the media manager. The Has properties ask the same media manager whether each document
 * is available, for the view to bind to.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using Prism.Commands;
using PRIRONOR.Lars3.Style.Controls;
using System;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureAdjustmentBasedOnTestResult
{
    /// <summary>
    /// View model for the result-only adjustment; unlike the other two it has no step list and no
    /// model-dependent text.
    /// </summary>
    public class TemperatureAdjustmentBasedOnTestResultActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// Typed reference kept next to the base one so Instruction can read the activity's State.
        /// </summary>
        private readonly TemperatureAdjustmentBasedOnTestResultActivity _activity;
        private readonly IMediaManager _mediaManager;

        public DelegateCommand OpenServiceManualCommand
        {
            get;
        }

        public DelegateCommand OpenMaintenanceSopCommand
        {
            get;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null activity or media manager; the commands are
        /// created only after both are stored.
        /// </summary>
        public TemperatureAdjustmentBasedOnTestResultActivityViewModel(TemperatureAdjustmentBasedOnTestResultActivity activity, IMediaManager mediaManager) : base(activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            if (mediaManager == null)
            {
                throw new ArgumentNullException(nameof(mediaManager));
            }

            _activity = activity;
            _mediaManager = mediaManager;


            // No can-execute delegate is given, so both commands can always execute; availability
            // is reported separately by the Has properties.
            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);
            OpenMaintenanceSopCommand = new DelegateCommand(OpenMaintenanceSop);
        }

        public override Instruction Instruction
        {
            get
            {
                // Uses the terminal instruction text for every model; unknown states throw.
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finished:
                        {
                            return new Instruction(MoistureAnalyzerText.TemperatureAdjustmentInstruction);
                        }

                    default:
                        // A new ChecklistActivityState value needs a case above before the view
                        // reads Instruction in that state.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void OpenServiceManual()
        {
            // Uses the same document key as HasOpenServiceManual, so the command and the
            // availability check refer to one document.
            _mediaManager.OpenDocument("ServiceManualDocumentNumber");
        }

        /// <summary>
        /// Queried on each read, not cached, so it follows the media manager's current answer.
        /// </summary>
        public bool HasOpenServiceManual => _mediaManager.IsDocumentAvailable("ServiceManualDocumentNumber");

        private void OpenMaintenanceSop()
        {
            _mediaManager.OpenDocument("MaintenanceSopDocumentNumber");
        }

        /// <summary>
        /// Shares its key with OpenMaintenanceSop, like the service manual pair.
        /// </summary>
        public bool HasOpenMaintenanceSop => _mediaManager.IsDocumentAvailable("MaintenanceSopDocumentNumber");
    }
}
