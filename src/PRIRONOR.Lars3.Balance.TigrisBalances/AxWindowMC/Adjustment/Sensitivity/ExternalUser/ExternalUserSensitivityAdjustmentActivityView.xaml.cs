/*
 * Provides the WPF code-behind for the external-user sensitivity adjustment view, plus a view
 * model that adapts the shared base view model to the AxWindowMC flow. The view model turns
 * WaitConfirmation into a finish step: proceeding is allowed, the button reads Finish, and Proceed
 * calls Activity.Finish. It also replaces the instruction shown in
 * StabilizeInTargetWindowBeforeExiting, unless an error state is set.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC.Adjustment.Sensitivity.ExternalUser
{
    public partial class ExternalUserSensitivityAdjustmentActivityView : UserControl
    {
        public ExternalUserSensitivityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }

    public class ExternalUserSensitivityAdjustmentActivityViewModel : 
        global::PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivityViewModel
    {
        public ExternalUserSensitivityAdjustmentActivityViewModel(
            ExternalUserSensitivityAdjustmentActivity activity, 
            IEventNotifier eventNotifier,
            IMediaManager mediaManager) 
            : base(activity, eventNotifier, mediaManager)
        {
            
        }

  

        /// <summary>
        /// The adjustment ends in WaitConfirmation, from where Proceed finishes it (with its record).
        /// </summary>
        public override bool CanProceed()
        {
            return Activity.State == SensitivityAdjustmentState.WaitConfirmation || base.CanProceed();
        }

        /// <summary>
        /// The label switches to the Finish text only in WaitConfirmation, the same state in which
        /// CanProceed and Proceed take their special path.
        /// </summary>
        public override string ProceedLabel =>
            Activity.State == SensitivityAdjustmentState.WaitConfirmation ? Text.Finish : base.ProceedLabel;

        protected override void Proceed()
        {
            // Returning right after Finish means the base Proceed never runs while the activity is
            // in WaitConfirmation.
            if (Activity.State == SensitivityAdjustmentState.WaitConfirmation)
            {
                Activity.Finish();
                return;
            }

            base.Proceed();
        }

        public override Instruction Instruction
        {
            get
            {
                // An error state takes priority, so the base instruction is returned even during
                // StabilizeInTargetWindowBeforeExiting.
                if (ErrorState != ErrorState.Undefined)
                {
                    return base.Instruction;
                }

                // In this state the instruction uses the PlacePreloadWeightMakeSureCloseToZero
                // text in place of the base one.
                if (Activity.State == SensitivityAdjustmentState.StabilizeInTargetWindowBeforeExiting)
                {
                    return new Instruction(Text.PlacePreloadWeightMakeSureCloseToZero);
                }

                return base.Instruction;
            }
        }
    }
}
