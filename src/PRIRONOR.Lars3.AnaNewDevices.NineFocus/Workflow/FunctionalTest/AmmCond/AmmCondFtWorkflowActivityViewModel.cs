/*
 * Adapts the AmmCond maintenance view model to the functional test. Proceeding needs no running
 * test and no errors, it marks the activity ReadyToFinish before the base logic runs, and the
 * mandatory-test display is turned off.
 */
using System;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmCond;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest.AmmCond;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest.AmmCond
{
    public class AmmCondFtWorkflowActivityViewModel : AmmCondMaintenanceActivityViewModel
    {
        private readonly AmmCondFtWorkflowActivity _activity;

        public AmmCondFtWorkflowActivityViewModel(AmmCondFtWorkflowActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
            if (activity == null) throw new ArgumentNullException("activity");

            // Kept with its concrete type so that Proceed can set State on the functional-test
            // activity.
            _activity = activity;
                
        }

        public override bool CanProceed()
        {
            return !TestIsRunning && !HasErrors;
        }

        public override void Proceed()
        {
            // Set before base.Proceed so that the base step already sees the activity as ready to
            // finish.
            _activity.State =   ChecklistActivityState.ReadyToFinish;
            base.Proceed();
        }

        public override bool ShowMandatoryTest
        {
            get { return false; }
        }
    }
}
