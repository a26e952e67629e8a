using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Checklist.FunctionTest
{
    /// <summary>
    /// View model of the function test: each function is checked, then Finish ends the test.
    /// </summary>
    public class FunctionTestActivityViewModel : ChecklistActivityViewModel
    {
        private readonly FunctionTestActivity _activity;

        public FunctionTestActivityViewModel(FunctionTestActivity activity) : base(activity)
        {
            _activity = activity;
        }

        public override Instruction Instruction => _activity.State == ChecklistActivityState.ReadyToFinish
            ? new Instruction(Text.FinishInstruction)
            : new Instruction(Text.FunctionalCheckInstruction);
    }
}
