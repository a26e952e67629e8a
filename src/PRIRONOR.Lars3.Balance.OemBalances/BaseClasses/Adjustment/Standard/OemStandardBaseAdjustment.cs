using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Standard
{
    /// <summary>
    /// The standard adjustment of an OEM balance: the derived class gives the SICS command that
    /// carries the reference weight (in gram) and turns each of its replies into State; a failure
    /// code of the balance becomes TypeOfError and a failed Result.
    /// </summary>
    public abstract class OemStandardBaseAdjustment : ObservableObject, IStandardAdjustment
    {
        private readonly ISicsClient _sicsClient;
        private StandardAdjustmentState _state;
        private EErrorType _typeOfError;

        protected OemStandardBaseAdjustment(ISicsClient sicsClient)
        {
            if (sicsClient == null) throw new System.ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
        }

        protected ISicsClient SicsClient => _sicsClient;

        public Weight ReferenceWeight { get; set; }

        public StandardAdjustmentState State
        {
            get { return _state; }
            protected set
            {
                if (value == _state)
                    return;

                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public ExecutorResult Result { get; protected set; }

        protected EErrorType TypeOfError
        {
            get { return _typeOfError; }
            set { _typeOfError = value; }
        }

        public EErrorType ErrorType()
        {
            return _typeOfError;
        }

        protected abstract SicsCommand GetSicsCommand(decimal weight);

        /// <summary>Handles one reply line of the adjustment command.</summary>
        protected abstract void OnNewResponse(IReadOnlyList<string> data);

        protected virtual Task PerformAdditionalTasksBeforeStartingAdjustment(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Sends the adjustment command and waits for its end. A failure code of the balance ("0"
        /// adjustment failure, "1" weight out of tolerance, "2" communication with the adjustment
        /// module) fails the adjustment without an exception.
        /// </summary>
        public async Task Execute(CancellationToken cancellationToken)
        {
            Result = ExecutorResult.NotAvailable;
            TypeOfError = EErrorType.None;

            try
            {
                await PerformAdditionalTasksBeforeStartingAdjustment(cancellationToken);
                await GetSicsCommand(ReferenceWeight.Gram).ExecuteAsync(cancellationToken, true, false);
                Result = ExecutorResult.Passed;
            }
            catch (CommandFailedException exception)
            {
                switch (exception.Message)
                {
                    case "0":
                        TypeOfError = EErrorType.FailureDuringAdjustment;
                        break;
                    case "1":
                        TypeOfError = EErrorType.AdjustmentWeightOfTolerance;
                        break;
                    case "2":
                        TypeOfError = EErrorType.DiagnosticError;
                        break;
                    default:
                        TypeOfError = EErrorType.Unknown;
                        break;
                }

                Result = ExecutorResult.Failed;
            }
        }
    }
}
