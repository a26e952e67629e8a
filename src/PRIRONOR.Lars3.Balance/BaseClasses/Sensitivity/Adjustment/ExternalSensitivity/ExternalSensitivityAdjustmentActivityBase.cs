using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity
{
    /// <summary>
    /// Sensitivity adjustment with an external weight: the settings come from the sensitivity
    /// specification and are confirmed by the user; the run hands the adjustment the reference
    /// weight, or the conventional weight where the activity uses it.
    /// </summary>
    public abstract class ExternalSensitivityAdjustmentActivityBase : SensitivityAdjustmentActivityBase
    {
        protected readonly ICore _core;
        protected readonly PendingIssueProvider _pendingIssueProvider = new PendingIssueProvider();
        private readonly ITestSpecificationProvider _testSpecificationProvider;
        protected ExternalSensitivityAdjustmentSettings _settings;

        protected ExternalSensitivityAdjustmentActivityBase(IBalance balance, ISensitivityAdjustmentBase adjustment, IBalanceModeManager balanceModeManager,
            ITestSpecificationProvider testSpecificationProvider, IRecordService recordService, ICore core)
            : base(balance, adjustment, balanceModeManager, recordService)
        {
            if (testSpecificationProvider == null)
            {
                throw new ArgumentNullException(nameof(testSpecificationProvider));
            }

            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            _testSpecificationProvider = testSpecificationProvider;
            _core = core;
        }

        protected ITestSpecificationProvider TestSpecificationProvider => _testSpecificationProvider;

        public PendingIssueProvider PendingIssueProvider => _pendingIssueProvider;

        public virtual ExternalSensitivityAdjustmentSettings Settings => _settings ?? (_settings = new ExternalSensitivityAdjustmentSettings());

        /// <summary>
        /// True when the adjustment is done with the conventional weight rather than the reference
        /// weight.
        /// </summary>
        public virtual bool UsingConventional => false;

        public override bool HasUnsavedData => Settings.HasModifications || base.HasUnsavedData;

        /// <summary>
        /// Reads the specification; an unsupported unit in it stops the activity with a message.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            _pendingIssueProvider.ClearIssues();
            try
            {
                Settings.Specification = await _testSpecificationProvider.GetSensitivitySpecification(cancellationToken);
            }
            catch (UnsupportedUnitException e)
            {
                throw new InvalidOperationException(Properties.Text.UnitDefinedInDsmNotSupported, e);
            }

            Settings.ResetToDefaults();
            State = SensitivityAdjustmentState.Activated;
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override Task RunAsync(CancellationToken cancellationToken)
        {
            Adjustment.ReferenceWeight = UsingConventional ? Settings.ConventionalWeight : Settings.ReferenceWeight;
            return base.RunAsync(cancellationToken);
        }

        /// <summary>
        /// Back to the defaults of the specification.
        /// </summary>
        public void ResetSettingsToDefault()
        {
            Settings.ResetToDefaults();
        }
    }
}
