using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Adjustment.FactoryZero;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The factory zero adjustment of the laboratory balance: in service mode, XP0605 makes the
    /// balance take the load cell signal of the empty pan as its factory zero ("XP0605 A"). A
    /// balance with load on the pan refuses it ("XP0605 +"), one outside service mode answers
    /// "XP0605 I".
    /// </summary>
    public class FactoryZeroAdjustment : ObservableObject, IFactoryZeroAdjustment, ISharedExtension
    {
        private readonly ISicsClient _sicsClient;
        private readonly IBalanceModeManager _balanceModeManager;
        private FactoryZeroAdjustmentState _state;
        private EErrorType _typeOfError = EErrorType.NoError;

        public FactoryZeroAdjustment(ISicsClient sicsClient, IBalanceModeManager balanceModeManager)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));
            if (balanceModeManager == null) throw new ArgumentNullException(nameof(balanceModeManager));

            _sicsClient = sicsClient;
            _balanceModeManager = balanceModeManager;
        }

        public FactoryZeroAdjustmentState State
        {
            get { return _state; }
            private set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public ExecutorResult Result { get; private set; }

        public EErrorType ErrorType()
        {
            return _typeOfError;
        }

        public Task EnsureModeAsync(CancellationToken cancellationToken)
        {
            return _balanceModeManager.EnsureModeAsync(BalanceMode.Service, state => { }, cancellationToken);
        }

        /// <summary>
        /// A refused adjustment gives Failed: CalibrationAdjustmentLoadError with load on the pan,
        /// AdjustmentNotAvailable otherwise; a broken connection or a cancel is passed on.
        /// </summary>
        public async Task Execute(CancellationToken cancellationToken)
        {
            Result = ExecutorResult.NotAvailable;
            _typeOfError = EErrorType.NoError;
            State = FactoryZeroAdjustmentState.AdjustmentProceeding;
            try
            {
                await new StatusCommand(_sicsClient, "XP0605") { TimeoutMs = 60000 }.ExecuteAsync(cancellationToken, true);
                Result = ExecutorResult.Passed;
            }
            catch (CommandFailedException e)
            {
                _typeOfError = e.Response.Data[0] == "+" || e.Response.Data[0] == "-"
                    ? EErrorType.CalibrationAdjustmentLoadError
                    : EErrorType.AdjustmentNotAvailable;
                Result = ExecutorResult.Failed;
            }
        }
    }
}
