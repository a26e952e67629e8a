using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Standard;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Adjustment.Standard
{
    /// <summary>
    /// The standard adjustment of these balances: XP0623 with the internal control (2) and the
    /// reference weight, run to its end without operator steps; each reply tells the step the
    /// balance is at.
    /// </summary>
    public class StandardAdjustment : OemStandardBaseAdjustment, ISharedExtension
    {
        public StandardAdjustment(ISicsClient sicsClient) : base(sicsClient)
        {
        }

        protected override SicsCommand GetSicsCommand(decimal weight)
        {
            return new ListReadCommand(SicsClient, OnNewResponse, "XP0623").AddArgument(2).AddArgument(weight);
        }

        /// <summary>
        /// A one-field reply carries only the status; a step reply has six fields, the step code
        /// second.
        /// </summary>
        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            if (data.Count == 1)
            {
                return;
            }

            if (data.Count != 6)
            {
                throw new ResponseParsingException();
            }

            switch (data[1])
            {
                case "1":
                case "5":
                    State = StandardAdjustmentState.WaitingForStandardWeight;
                    break;
                case "3":
                    State = StandardAdjustmentState.InProgress;
                    break;
                case "4":
                    State = StandardAdjustmentState.RequiredStepIsNotAccessible;
                    break;
                default:
                    State = StandardAdjustmentState.Finished;
                    break;
            }
        }
    }
}
