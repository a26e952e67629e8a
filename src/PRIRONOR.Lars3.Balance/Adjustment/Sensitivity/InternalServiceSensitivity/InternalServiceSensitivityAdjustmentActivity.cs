using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity
{
    /// <summary>
    /// Sensitivity adjustment with the built-in weights in service mode; it needs a connected
    /// balance.
    /// </summary>
    public class InternalServiceSensitivityAdjustmentActivity : SensitivityAdjustmentActivityBase
    {
        private readonly ICore _core;

        public InternalServiceSensitivityAdjustmentActivity(IBalance balance, IBalanceModeManager balanceModeManager, IIntServiceSensitivityAdjustment serviceSensitivityAdjustment,
            IRecordService recordService, IBuiltInWeights builtInWeights, ICore core)
            : base(balance, serviceSensitivityAdjustment, balanceModeManager, recordService)
        {
            if (builtInWeights == null)
            {
                throw new ArgumentNullException(nameof(builtInWeights));
            }

            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            BuiltInWeights = builtInWeights;
            _core = core;
        }

        public override string Name => Properties.Text.InternalServiceSensitivityAdjustmentTitle;

        protected IBuiltInWeights BuiltInWeights { get; }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// The adjustment brings the balance into service mode before the base run starts; on
        /// failure the state goes back to Activated, and only errors other than cancellation mark
        /// the instrument busy.
        /// </summary>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            State = SensitivityAdjustmentState.SettingsConfirmed;
            try
            {
                await Adjustment.EnsureModeAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                State = SensitivityAdjustmentState.Activated;
                if (!(ex is OperationCanceledException))
                    ErrorState = ErrorState.InstrumentBusy;
                throw;
            }

            await base.RunAsync(cancellationToken);
        }
    }
}
