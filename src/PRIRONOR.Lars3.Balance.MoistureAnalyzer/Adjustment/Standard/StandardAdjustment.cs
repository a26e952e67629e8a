/*
 * Drives the analyzer's standard adjustment with a single XP0603 command carrying ReferenceWeight
 * in grams. Streamed replies pass through OnNewResponse, which moves State through removed,
 * applied, measuring and setting steps and raises a change notification on each assignment. A
 * completed command sets Result to Passed. A CommandFailedException is turned into an error type
 * plus a Canceled or Failed Result instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Adjustment.Standard
{
    public class StandardAdjustment : ObservableObject, PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment.IStandardAdjustment, ISharedExtension
    {
        private readonly ISicsClient _sicsClient;

        private StandardAdjustmentState _state;
        /// <summary>
        /// Reset at the start of every Execute and exposed through ErrorType().
        /// </summary>
        private EErrorType _typeOfError;

        public StandardAdjustment(ISicsClient sicsClient)
        {
            _sicsClient = sicsClient;
        }

        public ExecutorResult Result { get; private set; }

        public StandardAdjustmentState State
        {
            get {  return _state; }
            // Notifies on every assignment, even when the value is unchanged.
            set
            {
                _state = value;
                RaisePropertyChanged();
            }
        }

        public EErrorType ErrorType()
        {
            return _typeOfError;
        }

        public async Task Execute(CancellationToken cancellationToken)
        {           
            // Cleared first so that a repeated run never reports the previous run's error.
            Result = ExecutorResult.NoInfo;
            _typeOfError = EErrorType.None;

            try
            {
                // ReferenceWeight must be set before Execute, because its Gram value is read here.
                // 180000 ms is three minutes.
                await new ListReadCommand(_sicsClient, OnNewResponse, "XP0603") {TimeoutMs = 180000 }
                    .AddArgument(ReferenceWeight.Gram)
                    .ExecuteAsync(cancellationToken);

                Result = ExecutorResult.Passed;
            }
            catch (CommandFailedException e)
            {
                // The failure is classified by the exception's Message text. "0" gives
                // InvalidWeight with Canceled, "1" gives DifferenceTooBig and "2" gives Unstable,
                // both with Failed, and anything else gives Unspecified with Failed. Other
                // exception types propagate with Result still NoInfo.
                switch (e.Message)
                {
                    case ("0"):
                        _typeOfError = EErrorType.InvalidWeight;
                        Result = ExecutorResult.Canceled;
                        return;
                    case ("1"):
                        _typeOfError = EErrorType.DifferenceTooBig;
                        Result = ExecutorResult.Failed;
                        return;
                    case ("2"):
                        _typeOfError = EErrorType.Unstable;
                        Result = ExecutorResult.Failed;
                        return;
                    default:
                        _typeOfError = EErrorType.Unspecified;
                        Result = ExecutorResult.Failed;
                        return;
                }
               
            }
        }

        private void OnNewResponse(IReadOnlyList<string> data)
        {
            // Single-field replies carry no step code and are skipped.
            if (data.Count == 1)
            {
                return;
            }
            if (data.Count != 3)
            {
                throw new ResponseParsingException();
            }

            // Field 1 is the step code. 0, 2 and 6 map to StandardWeightRemoved, 1 and 5 to
            // StandardWeightApplied, 3 to Measuring and 4 to Setting. Any other code throws
            // ArgumentOutOfRangeException.
            switch (data[1])
            {
				case ("0"):
					State = StandardAdjustmentState.StandardWeightRemoved;
					break;
				case ("1"):
					State = StandardAdjustmentState.StandardWeightApplied;
					break;
				case ("2"):
					State = StandardAdjustmentState.StandardWeightRemoved;
					break;
				case ("3"):
					State = StandardAdjustmentState.Measuring;
					break;
				case ("4"):
					State = StandardAdjustmentState.Setting;
					break;
				case ("5"):
					State = StandardAdjustmentState.StandardWeightApplied;
					break;
				case ("6"):
					State = StandardAdjustmentState.StandardWeightRemoved;
					break;
				default:
					throw new ArgumentOutOfRangeException();
            }
        }

        public Weight ReferenceWeight { get; set; }
    }
}
