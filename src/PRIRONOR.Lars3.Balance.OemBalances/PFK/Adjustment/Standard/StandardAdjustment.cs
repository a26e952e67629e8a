/*
 * Runs a standard adjustment as a step-controlled SICS command. Before starting, it sends XP0620
 * with argument 1; the XP0623 command is then built with control 2 and the requested weight, and
 * kept for later resumption. Each response goes to OnNewResponse, which sets IsWaitingToContinue
 * from the first field. It maps the status code in the second field of a six-field line to an
 * adjustment state. Continue resumes the kept command and turns a command failure into a failed
 * result with an error type.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Standard;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Standard
{
    public class StandardAdjustment : OemStandardBaseAdjustment, IStandardAdjustmentWithStepControl, ISharedExtension
    {
        // FIELDS
        private AdjustmentWithStepControlCommand _command;

        // PROPERTIES
        public bool IsWaitingToContinue { get; private set; }

        // CONSTRUCTORS
        public StandardAdjustment(ISicsClient sicsClient) : base(sicsClient)
        {

        }

        // PROTECTED METHODS
        protected override SicsCommand GetSicsCommand(decimal weight)
        {
            // Replaced on each call and kept in _command, which Continue later resumes.
            _command = new AdjustmentWithStepControlCommand(SicsClient, OnNewResponse, "XP0623");
            // ctrl
            // 1  indirect
            // 2  internal
            _command.AddArgument(2).AddArgument(weight);
            // Arguments are sent in order: control value 2, then the weight.
            return _command;
        }

        protected override async Task PerformAdditionalTasksBeforeStartingAdjustment(CancellationToken cancellationToken)
        {
            // Awaited before the adjustment command is started; an exception here prevents the
            // run.
            await new StatusCommand(SicsClient, "XP0620").AddArgument(1).ExecuteAsync(cancellationToken);
        }

        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            // Unlike the external-user adjustment, every non-"C" line clears the flag, so only the
            // most recent response decides whether a continue is pending.
            if (data[0] == "C")
            {
                IsWaitingToContinue = true;
            }
            else
            {
                IsWaitingToContinue = false;
            }

            // Single-field lines change only the waiting flag, not State.
            if (data.Count == 1)
            {
                return;
            }
            // Any other field count except one or six raises ResponseParsingException.
            if (data.Count != 6)
            {
                throw new ResponseParsingException();
            }
            // For example, a six-field line whose second field is "1" sets
            // WaitingForStandardWeight. Codes "0", "2" and "6" finish, "1" and "5" wait for a
            // weight, "3" means in progress, and "4" means the step is not accessible.
            switch (data[1])
            {
                case "0": // adjustment does not need to be performed 
                    State = StandardAdjustmentState.Finished;
                    break;
                case "1": // applying standard weight needed for sensitivity adjustment
                    State = StandardAdjustmentState.WaitingForStandardWeight;
                    break;
                case "2": // Stopping the monitoring used for equipment monitoring
                    State = StandardAdjustmentState.Finished;
                    break;
                case "3": // Initialization phase
                    State = StandardAdjustmentState.InProgress;
                    break;
                case "4": // it is needed to access the internal/external step which is necessary for a proper adjustment
                    State = StandardAdjustmentState.RequiredStepIsNotAccessible;
                    break;
                // Handled the same way as code "1".
                case "5":
                    State = StandardAdjustmentState.WaitingForStandardWeight;
                    break;
                case "6":
                    State = StandardAdjustmentState.Finished;
                    break;
                // A code outside "0" to "6" raises ArgumentOutOfRangeException.
                default: throw new System.ArgumentOutOfRangeException();
            }
        }

        public async Task Continue()
        {
            try
            {
                // Cleared before awaiting, so a "C" response during the resumed command can set it
                // again.
                IsWaitingToContinue = false;
                await _command.Continue();
            }
            catch (CommandFailedException exception)
            {
                // The code is read from the exception's Message. Every CommandFailedException ends
                // in a failed result, so none escapes from this method; other exception types
                // propagate.
                switch (exception.Message)
                {
                    case "0": // Adjustment failure
                        TypeOfError = EErrorType.FailureDuringAdjustment;
                        Result = ExecutorResult.Failed;
                        break;

                    case "1": // value out of tolerance 
                        TypeOfError = EErrorType.AdjustmentWeightOfTolerance;
                        Result = ExecutorResult.Failed;
                        break;

                    case "2":// communication error between equipment and adjustment module
                        TypeOfError = EErrorType.DiagnosticError;
                        Result = ExecutorResult.Failed;
                        break;

                    default: // in case we do not know about new type of the error
                        TypeOfError = EErrorType.Unknown;
                        Result = ExecutorResult.Failed;
                        break;
                }
            }
        }
        public void Initialize()
        {
            // Clears only the waiting flag; the last command stays in _command.
            IsWaitingToContinue = false;
        }
    }
}
