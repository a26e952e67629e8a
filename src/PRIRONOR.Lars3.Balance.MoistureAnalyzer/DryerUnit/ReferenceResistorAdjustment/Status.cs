/*
 * Bundles a reference resistor adjustment's state, error state and executor result into one value
 * type that the constructor sets in one call.
 */
namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.ReferenceResistorAdjustment
{
    public struct Status
    {
        public ResistorAdjustmentState State;

        public ErrorState ErrorState;

        public ExecutorResult Result;

        public Status(ResistorAdjustmentState state, ErrorState errorState, ExecutorResult result)
        {
            State = state;
            ErrorState = errorState;
            Result = result;
        }
    }
}
