/*
 * Provides the window-family view for level sensitivity adjustment and a view model derived from
 * the AxMxUmx one that changes only the instruction shown. The getter checks the error state first
 * and then the activity state. At the reference-weight step it asks the user to mount the service
 * pan and click next. Every other state and every error gets the base Instruction.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.LevelSensitivity;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC.Adjustment.LevelSensitivity
{
    public partial class LevelSensitivityAdjustmentActivityView : UserControl
    {
        public LevelSensitivityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Replaces the text for the reference-weight step with an instruction to mount the service
    /// pan.
    /// </summary>
    public class LevelSensitivityAdjustmentActivityViewModel : 
        global::PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.LevelSensitivity.LevelSensitivityAdjustmentActivityViewModel
    {
        /// <summary>
        /// Forwards all dependencies unchanged to the AxMxUmx base view model.
        /// </summary>
        public LevelSensitivityAdjustmentActivityViewModel(
            LevelSensitivityAdjustmentActivity activity, 
            IEventNotifier eventNotifier,
            IMediaManager mediaManager) : base(activity, eventNotifier, mediaManager)
        {
        }

        public override Instruction Instruction
        {
            get
            {
                // Error instructions from the base class always take precedence over step text.
                if (ErrorState != ErrorState.Undefined)
                {
                    return base.Instruction;
                }

                // This check is reached only when ErrorState is Undefined, so an error during the
                // reference-weight step still shows the error text.
                if (Activity.State == LevelSensitivityAdjustmentState.ApplyReferenceWeight)
                {
                    // A single-part instruction, unlike the eccentricity exit step, which adds a
                    // confirmation line.
                    return new Instruction(Text.MountServicePanClickNext);
                }

                return base.Instruction;
            }
        }
    }
}
