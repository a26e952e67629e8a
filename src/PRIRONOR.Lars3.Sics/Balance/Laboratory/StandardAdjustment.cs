using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The standard adjustment of the laboratory balance with an external reference weight: XP0603
    /// with the weight in gram, which reports each step ("XP0603 B step value") until the balance
    /// has corrected its sensitivity ("XP0603 A").
    /// </summary>
    public class StandardAdjustment : ObservableObject, IStandardAdjustment, ISharedExtension
    {
        private readonly ISicsClient _sicsClient;
        private StandardAdjustmentState _state;
        private EErrorType _typeOfError = EErrorType.NoError;

        public StandardAdjustment(ISicsClient sicsClient)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));
            _sicsClient = sicsClient;
        }

        public Weight ReferenceWeight { get; set; }

        public ExecutorResult Result { get; private set; }

        public StandardAdjustmentState State
        {
            get { return _state; }
            private set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public EErrorType ErrorType()
        {
            return _typeOfError;
        }

        /// <summary>
        /// A refused or failed adjustment gives Failed with AdjustmentError; a broken connection
        /// or a cancel is passed on.
        /// </summary>
        public async Task Execute(CancellationToken cancellationToken)
        {
            Result = ExecutorResult.NotAvailable;
            _typeOfError = EErrorType.NoError;
            try
            {
                // The operator loads and unloads the weight during the command, so it gets three
                // minutes.
                await new ListReadCommand(_sicsClient, OnNewResponse, "XP0603") { TimeoutMs = 180000 }
                    .AddArgument(ReferenceWeight.Gram)
                    .ExecuteAsync(cancellationToken);
                Result = ExecutorResult.Passed;
            }
            catch (CommandFailedException)
            {
                _typeOfError = EErrorType.AdjustmentError;
                Result = ExecutorResult.Failed;
            }
        }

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

            switch (data[1])
            {
                case "0":
                case "2":
                case "6":
                    State = StandardAdjustmentState.StandardWeightRemoved;
                    break;
                case "1":
                case "5":
                    State = StandardAdjustmentState.StandardWeightApplied;
                    break;
                case "3":
                    State = StandardAdjustmentState.Measuring;
                    break;
                case "4":
                    State = StandardAdjustmentState.Setting;
                    break;
                default:
                    throw new ResponseParsingException();
            }
        }
    }
}
