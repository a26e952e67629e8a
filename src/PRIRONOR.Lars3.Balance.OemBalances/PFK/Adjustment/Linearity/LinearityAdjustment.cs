/*
 * Runs the PFK linearity adjustment as a step-controlled SICS command. XP0620 with argument 1 is
 * sent first, then XP0632 with the method number and weight, and each reply passes through
 * OnNewResponse. A reply starting with "C" marks the adjustment as waiting, Continue resumes the
 * stored command, and Initialize clears the waiting flag for a fresh run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Linearity;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Linearity;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Linearity
{
    public class LinearityAdjustment : OemBalances.BaseClasses.Adjustment.Linearity.LinearityBaseAdjustment, ILinearityAdjustmentWithStepControl, ISharedExtension
    {
        /// <summary>
        /// Set by GetSicsCommand and resumed by Continue, so each new run replaces the command that
        /// Continue acts on.
        /// </summary>
        private AdjustmentWithStepControlCommand _command;
        public bool IsWaitingToContinue { get; private set; }

        public LinearityAdjustment(ISicsClient sicsClient, IBalance balance)
            : base(sicsClient, balance)
        {
        }

        /// <summary>
        /// Only two methods are supported: AdjustCommand maps to 3 and TaskSingleTestIterative maps
        /// to 6. Any other value throws ArgumentOutOfRangeException.
        /// </summary>
        protected override int GetLinearityMethodNumber(LinearityMethod linearityMethod)
        {
            switch (linearityMethod)
            {
                case LinearityMethod.AdjustCommand:
                    return 3;
                case LinearityMethod.TaskSingleTestIterative:
                    return 6;
                default:
                    throw new ArgumentOutOfRangeException("linearityMethod", linearityMethod, null);
            }
        }

        protected override SicsCommand GetSicsCommand(int methodNumber, decimal weight)
        {
            _command = new AdjustmentWithStepControlCommand(SicsClient, OnNewResponse, "XP0632");
            // For method 3 and a weight of 100, the command is XP0632 with the arguments 3 then
            // 100.
            _command.AddArgument(methodNumber)
                .AddArgument(weight);

            return _command;
        }

        protected override async Task PerformAdditionalTasksBeforeStartingAdjustment(CancellationToken cancellationToken)
        {
            await new StatusCommand(SicsClient, "XP0620").AddArgument(1).ExecuteAsync(cancellationToken);
        }

        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            // The flag is raised before the base handler runs and stays raised until Continue or
            // Initialize clears it.
            if (data[0] == "C")
            {
                IsWaitingToContinue = true;
            }

            base.OnNewResponse(data);
        }

        public async Task Continue()
        {
            try
            {
                // Cleared before resuming, so the flag stays false even if the resumed command
                // fails.
                IsWaitingToContinue = false;
                await _command.Continue();
            }
            catch (CommandFailedException commandFailedException)
            {
                // Every code, "0", "1" or an unknown one, gives Failed rather than throwing.
                switch (commandFailedException.Message)
                {
                    case "0":
                        ExecutorResult = ExecutorResult.Failed;
                        break;
                    case "1":
                        ExecutorResult = ExecutorResult.Failed;
                        break;
                    default:
                        ExecutorResult = ExecutorResult.Failed;
                        break;
                }
            }
        }


        public void Initialize()
        {
            IsWaitingToContinue = false;
        }
    }
}
