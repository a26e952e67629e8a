/*
 * Pairs the eccentricity adjustment view's code-behind with a view model that changes the
 * instruction text of the shared Tigris eccentricity view model. The view model hands its
 * activity, event notifier and media manager straight to the base constructor and overrides only
 * Instruction, which reads the error state and then the activity's current state every time it is
 * read.
 */
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC.Adjustment.Eccentricity
{
    public partial class EccentricityAdjustmentActivityView : UserControl
    {
        public EccentricityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
    /// <summary>
    /// Only the Instruction getter differs from the base class, and it adds no state of its own.
    /// </summary>
    public class EccentricityAdjustmentActivityViewModel : 
        TigrisBalances.Adjustment.Eccentricity.EccentricityAdjustmentActivityViewModel
    {
        public EccentricityAdjustmentActivityViewModel(
            EccentricityAdjustmentActivity activity, 
            IEventNotifier eventNotifier,
            IMediaManager mediaManager) 
            : base(activity, eventNotifier, mediaManager)
        {
        }

        /// <summary>
        /// An error instruction, when present, always wins; the exit stabilization step gets its
        /// own two-part instruction.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                // The error instruction is read once into a local, so the null check and the
                // returned value come from the same read.
                Instruction instructionErrorState = InstructionErrorState;
                if (instructionErrorState != null)
                {
                    return instructionErrorState;
                }

                if (Activity.State == EccentricityState.StabilizeBeforeExiting)
                {
                    // The second text asks the user to confirm with the next step once the preload
                    // weight reads close to zero.
                    return new Instruction(
                        Text.PlacePreloadWeightMakeSureCloseToZero,
                        Text.ConfirmWithNextInstruction);
                }

                // Every other eccentricity state keeps the base wording.
                return base.Instruction;
            }
        }

       
    }
}
