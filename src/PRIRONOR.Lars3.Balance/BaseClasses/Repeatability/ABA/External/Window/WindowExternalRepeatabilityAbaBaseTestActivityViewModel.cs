/*
 * Supplies the window-mode on-screen instructions for the external ABA test and hides the
 * start-timer configuration. An error instruction always takes precedence. Otherwise the
 * activity's State selects a pan-empty, place-weight or remove-weight prompt, with the test weight
 * formatted in DisplayUnit. Any other state falls back to the base instruction.
 */
using System.Windows;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.External.Window
{
    public abstract class WindowExternalRepeatabilityAbaBaseTestActivityViewModel : ExternalRepeatabilityAbaBaseTestActivityViewModel
    {
        public override bool StartTimerConfigVisible { get { return false; } }

        public override Instruction Instruction
        {
            get
            {
                // A non-null error instruction replaces every state-based prompt.
                var errorInstruction = InstructionErrorState;
                if (errorInstruction != null)
                {
                    return errorInstruction;
                }

                switch (Activity.State)
                {
                    case RepeatabilityState.AwaitingPanEmptyConfirmation:
                        return new Instruction(Text.EmptyWeighingPanInstructionWindowMc, Text.ConfirmWithNextInstruction);
                    case RepeatabilityState.AwaitingTestWeightLoad:
                    case RepeatabilityState.AwaitingTestWeightTakeoverRequest2:
                        // Both states show the same place-weight prompt. The formatted weight and
                        // the unit abbreviation are passed as the format arguments.
                        return new Instruction(string.Format(Text.PlaceTestWeightCenterPan,
                            Activity.RepeatTestSettings.TestWeight.ToString(DisplayUnit, true), DisplayUnit.LocaleInvariantAbbreviation()), Text.ClickNextToTakeWeightInstruction);
                    case RepeatabilityState.AwaitingAfterZeroRemoveWeight:
                    case RepeatabilityState.AwaitingTestWeightUnload:
                        // Used both after zeroing and between measurements, since both wait for
                        // the pan to be unloaded.
                        return new Instruction(string.Format(Text.RemoveTestWeightOfInstruction,
                            Activity.RepeatTestSettings.TestWeight.ToString(DisplayUnit, true), DisplayUnit.LocaleInvariantAbbreviation()));
                    default:
                        return base.Instruction;
                }
            }
        }

        public WindowExternalRepeatabilityAbaBaseTestActivityViewModel(WindowExternalRepeatabilityAbaBaseTestActivity activity, IEventNotifier eventNotifier,
            IMediaManager mediaManager) : base(activity, eventNotifier, mediaManager)
        { }

        protected override Instruction InstructionErrorState
        {
            get
            {
                if (ErrorState == ErrorState.NoValidWeight)
                {
                    // While waiting for a load, the activity reports NoValidWeight for any reading
                    // outside the Normal range, including an empty pan. No error is shown here, so
                    // the place-weight prompt appears instead.
                    if (Activity.State == RepeatabilityState.AwaitingTestWeightLoad)
                    {
                        return null;
                    }
                    return new Instruction(Text.NoValidWeightError, Text.NoValidWeightInstruction, InstructionCharacter.Error);
                }
                return base.InstructionErrorState;
            }
        }
    }
}
