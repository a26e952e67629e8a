/*
 * Drives a user sensitivity adjustment with an external weight as a step-controlled SICS command.
 * Before the run, it sends C5 with argument 1 and reads the balance's definition unit; the C2
 * command is then built and kept. Each response reaches OnNewResponse, which sets
 * IsWaitingToContinue on a "C" line and ignores "B" and "A" lines. For any other line, it reads
 * the sixth field as a weight to choose the next state. Continue clears the flag and resumes the
 * same command, and Initialize clears it between runs.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalUser
{
    public class ExternalUserSensitivityAdjustment : ExternalUserSensitivityBaseAdjustment, IExternalUserSensitivityAdjustmentWithStepControl
    {
        // FIELDS
        private readonly ISicsClient _sicsClient;
        private readonly IBalance _balance;
        /// <summary>
        /// Assigned in GetSicsCommand; Continue dereferences it, so Continue must come after the
        /// command has been built.
        /// </summary>
        private AdjustmentWithStepControlCommand _command;

        // PROPERTIES
        public bool IsWaitingToContinue { get; private set; }
        /// <summary>
        /// Starts as gram and is replaced by the balance's definition unit before each run begins.
        /// </summary>
        private Unit _definitionUnit = Unit.Gram;

        // CONSTRUCTORS
        public ExternalUserSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager) : base(sicsClient, balance, balanceModeManager)
        {
            _sicsClient = sicsClient;
            _balance = balance;
        }
        // PROTECTED METHODS
        /// <summary>
        /// The user adjustment with an external weight, C2; it is kept because Continue resumes
        /// this same command.
        /// </summary>
        protected override SicsCommand GetSicsCommand()
        {
            _command = new AdjustmentWithStepControlCommand(_sicsClient, OnNewResponse, "C2");
            return _command;
        }

        protected override async Task PerformAdditionalTasksBeforeStartingAdjustment(CancellationToken cancellationToken)
        {
            // Sent and awaited before the adjustment command starts; a cancellation or failure
            // here stops the run before C2 is sent.
            await new StatusCommand(_sicsClient, "C5").AddArgument(1).ExecuteAsync(cancellationToken);
            _definitionUnit = await _balance.GetDefinitionUnitAsync(cancellationToken);
        }
        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            // A "C" line is not returned early: it falls through to the checks below, so it must
            // also have six fields or it raises ResponseParsingException.
            if (data[0] == "C")
            {
                // Only set here; a later non-"C" response leaves it true until Continue or
                // Initialize clears it.
                IsWaitingToContinue = true;
            }

            // "B" and "A" lines return without touching State.
            if (data[0] == "B" || data[0] == "A")
            {
                return;
            }

            if (data.Count != 6)
            {
                // Any remaining line without exactly six fields is rejected, for example a
                // three-field line.
                throw new ResponseParsingException();
            }

            // The sixth field is parsed with the invariant culture, so a decimal point is expected
            // regardless of the machine's locale.
            Weight adjustmentWeight = Weight.FromString(data[5], CultureInfo.InvariantCulture);
            if (adjustmentWeight.Gram == 0.0m)
            {
                // Only an exact value of zero grams ends the run; any other value, including a
                // negative one, moves the adjustment to waiting for a weight.
                State = SensitivityAdjustmentState.Finished;
            }
            else
            {
                // in case that the adjustment weight is larger than 0, then this weight should be used in this adjustment process as an reference weight
                State = SensitivityAdjustmentState.WaitingForStandardWeight;
            }   
        }

        // PUBLIC METHODS
        public async Task Continue()
        {
            try
            {
                // Cleared before awaiting, so a new "C" response arriving while the command
                // resumes can set it again.
                IsWaitingToContinue = false;
                await _command.Continue();
            }
            catch (CommandFailedException exception)
            {
                // Only a failure whose first data field is "I" is turned into a failed result; any
                // other failure response raises ArgumentOutOfRangeException, and exception types
                // other than CommandFailedException propagate unchanged.
                if (exception.Response.Data[0] == "I")
                {
                    TypeOfError = EErrorType.FailureDuringAdjustment;
                    Result = ExecutorResult.Failed;
                    return;
                }

                throw new System.ArgumentOutOfRangeException();
            }
        }
        
        public void Initialize()
        {
            // Clears only the waiting flag; the kept command and the definition unit are left as
            // they are.
            IsWaitingToContinue = false;
        }
    }
}
