/*
 * View model for maintenance activities. It picks the instruction to show from the activity's DSM
 * check and the workflow state. It also exposes commands and availability flags for the cleaning
 * SOP, maintenance SOP and JE service manual documents, each opened through the media manager by a
 * fixed document key.
 */
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance
{
    public abstract class MaintenanceBaseActivityViewModel : TestBaseActivityViewModel
    {

        private readonly MaintenanceBaseActivity _activity;

        public MaintenanceBaseActivityViewModel(MaintenanceBaseActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
            _activity = activity;
            // Commands are created once here, and each opens its document key without first
            // checking the matching Has flag.
            OpenCleaningSopCommand = new DelegateCommand(OpenCleaningSop);
            OpenMaintenanceSopCommand = new DelegateCommand(OpenMaintenanceSop);
            OpenJeServiceManualCommand = new DelegateCommand(OpenJeServiceManual);
        }

		
        public Instruction Instruction
        {
            get
            {
                // The DSM warning appears only while the workflow has not started; once it starts,
                // the normal step-by-step instruction returns even if HasDsmProblems is still
                // true.
                if (_activity.HasDsmProblems && !WorkflowStarted)
                {
                    return new Instruction(Text.DeviceNotListedInDsm, InstructionCharacter.Warning);
                }
                return new Instruction(Text.PerformTasksStepByStep);
            }
        }

        public ObservableCollection<string> UpcomingChapters => _activity.UpcomingChapters;

        public DelegateCommand OpenCleaningSopCommand { get; }
        public DelegateCommand OpenMaintenanceSopCommand { get; }
        public DelegateCommand OpenJeServiceManualCommand { get; }

        public bool HasOpenCleaningSop => MediaManager.IsDocumentAvailable("CleaningSOPDocumentNumber");
        private void OpenCleaningSop()
        {
            MediaManager.OpenDocument("CleaningSOPDocumentNumber");
        }

        private void OpenMaintenanceSop()
        {
            MediaManager.OpenDocument("MaintenanceSopDocumentNumber");
        }
        public bool HasOpenMaintenanceSop => MediaManager.IsDocumentAvailable("MaintenanceSopDocumentNumber");

        /// <summary>
        /// Prefers the base class manual; otherwise it falls back to the maintenance workflow
        /// manual and, as a side effect of reading this getter, sets ServiceManual to that key.
        /// </summary>
        public override bool HasOpenServiceManual
        {
            get
            {
                if (base.HasOpenServiceManual)
                {
                    return true;
                }

                if (MediaManager.IsDocumentAvailable("MaintenanceWorkflowServiceManual"))
                {
                    ServiceManual = "MaintenanceWorkflowServiceManual";
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Static, so the label is the same for every instance: the prefix "JE " followed by the
        /// localized service manual link text.
        /// </summary>
        public static string JeServiceManualLink => "JE " + Text.ServiceManualLink;

        private void OpenJeServiceManual()
        {
            MediaManager.OpenDocument("JeServiceManualDocumentNumber");
        }

        public bool HasOpenJeServiceManual => MediaManager.IsDocumentAvailable("JeServiceManualDocumentNumber");
    }
}
