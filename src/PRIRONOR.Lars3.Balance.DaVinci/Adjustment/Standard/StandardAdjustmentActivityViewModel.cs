using System;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment;
using PRIRONOR.Lars3.Style.Controls;
using Property = PRIRONOR.Lars3.Balance.Properties.Text;
using BalanceText = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Standard
{
    /// <summary>
    /// Represents a view model of <see cref="StandardAdjustmentActivity" />.
    /// </summary>
    public class StandardAdjustmentActivityViewModel : Balance.Adjustment.Standard.StandardAdjustment.StandardAdjustmentActivityViewModel
    {
        private readonly StandardAdjustmentActivity _activity;

        /// <summary>
        /// Gets the instruction.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The instruction display mode is not one of the listed.
        /// </exception>
        public override Instruction Instruction
        {
            get
            {
                // An active error state always takes precedence over the state-specific messages.
                if (ErrorState != ErrorState.None)
                {
                    return base.Instruction;
                }

                switch (_activity.State)
                {
                    case StandardAdjustmentState.Failed:
                        // In the Failed state the instruction text is empty.
                        return new Instruction("");

                    case StandardAdjustmentState.ReadyToFinish:
                        // Only a Failed result overrides the message; approved models get a
                        // variant that also asks to check leveling.
                        if (Result == ExecutorResult.Failed)
                        {
                            return new Instruction(
                                _activity.IsApproved?BalanceText.AdjustmentResultFailedMakeSureLeveled:BalanceText.AdjustmentResultFailed,
                                BalanceText.FinishAdjustmentInstruction,
                                InstructionCharacter.Error);
                        }
                        else
                        {
                            return base.Instruction;
                        }

                }

                // Any other state uses the base instruction.
                return base.Instruction;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardAdjustmentActivityViewModel" />
        /// class.
        /// </summary>
        /// <param name="activity">Adjustment activity supporting the view model.</param>
        /// <param name="eventNotifier">Event notifier.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="activity"/> or
        /// <paramref name="eventNotifier"/> is null.
        /// </exception>
        public StandardAdjustmentActivityViewModel(StandardAdjustmentActivity activity, IEventNotifier eventNotifier)
            : base(activity, eventNotifier)
        {
            _activity = activity;
        }
    }
}
