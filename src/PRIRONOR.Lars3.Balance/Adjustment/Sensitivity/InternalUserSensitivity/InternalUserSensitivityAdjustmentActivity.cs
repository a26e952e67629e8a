using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalUserSensitivity
{
    /// <summary>
    /// Sensitivity adjustment with the built-in weight in user mode; it needs a connected
    /// balance.
    /// </summary>
    public class InternalUserSensitivityAdjustmentActivity : SensitivityAdjustmentActivityBase
    {
        private readonly ICore _core;

        public InternalUserSensitivityAdjustmentActivity(IBalance balance, IBalanceModeManager balanceModeManager, IIntUserSensitivityAdjustment userSensitivityAdjustment,
            ITestSpecificationProvider testSpecificationProvider, IRecordService recordService, ICore core)
            : base(balance, userSensitivityAdjustment, balanceModeManager, recordService)
        {
            if (testSpecificationProvider == null)
            {
                throw new ArgumentNullException(nameof(testSpecificationProvider));
            }

            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            TestSpecificationProvider = testSpecificationProvider;
            _core = core;
        }

        public override string Name => Properties.Text.InternalUserSensitivityAdjustmentTitle;

        protected ITestSpecificationProvider TestSpecificationProvider { get; }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            await base.OnInitializeAsync(cancellationToken);
        }
    }
}
