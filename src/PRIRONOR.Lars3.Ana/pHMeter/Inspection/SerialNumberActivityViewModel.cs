/*
 * Supplies the on-screen instruction for the pH-meter serial-number step. It keeps its own typed
 * reference to the activity so that each Instruction get can read State and ErrorState. A rejected
 * write produces an error instruction; every other case falls back to the base instruction.
 */
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Inspection;
using PRIRONOR.Lars3.Balance.Properties;
// ReSharper disable once RedundantNameQualifier
using PRIRONOR.Lars3.Style.Controls;

// ReSharper disable once RedundantNameQualifier
namespace PRIRONOR.Lars3.Ana.pHMeter.Inspection
{
    public class SerialNumberActivityViewModel : SerialNumberBaseActivityViewModel
    {
        private readonly SerialNumberActivity _activity;

        public SerialNumberActivityViewModel(SerialNumberActivity activity, IEventNotifier eventNotifier) : base(
            activity, eventNotifier)
        {
            _activity = activity;
        }

        public override Instruction Instruction
        {
            // The error instruction appears only for Changed combined with Rejected. Changed with
            // any other ErrorState, and every other State, return base.Instruction.
            get
            {
                // ReSharper disable once ConvertIfStatementToReturnStatement
                if (_activity.State == SerialNumberState.Changed)
                {
                    // ReSharper disable once IdentifierTypo
                    if (_activity.ErrorState == ErrorState.Rejected)
                    {
                        return new Instruction(Text.InvalidSerialNumber, Text.SerialNumberInstruction,
                            // ReSharper disable once RedundantNameQualifier
                            PRIRONOR.Lars3.Style.Controls.InstructionCharacter.Error);
                    }
                    return base.Instruction;
                }
                return base.Instruction;
            }
        }
    }
}
