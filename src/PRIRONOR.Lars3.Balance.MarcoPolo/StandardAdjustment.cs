/*
 * Runs a standard adjustment on the balance through one XP0603 command and reports both its
 * progress and its outcome. While the command runs, OnNewResponse turns each intermediate reply
 * into a State change, and each change raises a property-change notification. When the command
 * ends, Execute sets Result and the error type that ErrorType returns.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.MarcoPolo
{
    public class StandardAdjustment : ObservableObject, PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment.IStandardAdjustment, ISharedExtension
    {
        private readonly ISicsClient _sicsClient;
        private StandardAdjustmentState _state;

        private EErrorType _typeOfError = EErrorType.NoError;

        public StandardAdjustment(ISicsClient sicsClient)
        {
            _sicsClient = sicsClient;
        }

        public ExecutorResult Result { get; private set; }

        public StandardAdjustmentState State
        {
            get => _state;
            // Notifies on every assignment, even when the new value equals the old one.
            set
            {
                _state = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Returns the error from the last Execute. It is NoError before any run and after a run
        /// that passed.
        /// </summary>
        public EErrorType ErrorType()
        {
            return _typeOfError;
        }

        /// <summary>
        /// ReferenceWeight must be set first, and it is sent in grams. Result and the error type
        /// are reset so a repeated run does not report the previous outcome. Result becomes Passed only
        /// when the command completes, and any exception other than a command failure leaves it at
        /// NotAvailable and propagates.
        /// </summary>
        public async Task Execute(CancellationToken cancellationToken)
        {
            Result = ExecutorResult.NotAvailable;
            _typeOfError = EErrorType.NoError;
            try
            {
                SicsCommand command = new ListReadCommand(_sicsClient, OnNewResponse, "XP0603");
                // 180000 ms, so the balance has up to three minutes to finish.
                command.TimeoutMs = 180000;
                command.AddArgument(ReferenceWeight.Gram);
                await command.ExecuteAsync(cancellationToken, true, false);
                Result = ExecutorResult.Passed;
            }
            catch (CommandFailedException exception)
            {
                // The failure message carries a code: "0", "1" and "2" map to specific error
                // types, and any other text becomes AdjustmentError. Every branch sets Result to
                // Failed.
                switch (exception.Message)
                {
                    case "0":
                        _typeOfError = EErrorType.BalanceNotTaredWithPrescribedWeight;
                        Result = ExecutorResult.Failed;
                        break;
                    case "1":
                        _typeOfError = EErrorType.LoadOutsideAllowedRange;
                        Result = ExecutorResult.Failed;
                        break;
                    case "2":
                        _typeOfError = EErrorType.WeightInMotion;
                        Result = ExecutorResult.Failed;
                        break;
                    default:
                        _typeOfError = EErrorType.AdjustmentError;
                        Result = ExecutorResult.Failed;
                        break;
                }
            }
        }

        /// <summary>
        /// A reply with one item carries no state and is skipped. Any other reply must have exactly
        /// three items, and its second item is the state code.
        /// </summary>
        private void OnNewResponse(IReadOnlyList<string> data)
        {
            if (data.Count == 1)
            {
                return;
            }

            if (data.Count != 3)
            {
                throw new ResponseParsingException();
            }

            // Several codes share a state: 0, 2 and 6 all give ReadyForWeighing, and 1 and 5 give
            // TareApplied. Any other code throws.
            switch (data[1])
            {
                case "0":
                    State = StandardAdjustmentState.ReadyForWeighing;
                    break;
                case "1":
                    State = StandardAdjustmentState.TareApplied;
                    break;
                case "2":
                    State = StandardAdjustmentState.ReadyForWeighing;
                    break;
                case "3":
                    State = StandardAdjustmentState.ReadingLoadSignal;
                    break;
                case "4":
                    State = StandardAdjustmentState.WeighingDone;
                    break;
                 case "5":
                        State = StandardAdjustmentState.TareApplied;
                    break;
                case "6":
                        State = StandardAdjustmentState.ReadyForWeighing;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public Weight ReferenceWeight { get; set; }
    }
}
