/*
 * Provides the sensitivity adjustment activity for this balance family. Its settings are created
 * on first access. During initialization the specification is fetched from the provider's
 * sensitivity adjustment query. The reference weight stays editable only while that specification
 * carries no reference weight of its own.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Standard;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Standard;
using StandardAdjustmentSettings = PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment.StandardAdjustmentSettings;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Adjustment.Standard
{
    public class StandardAdjustmentActivity : OemStandardAdjustmentBaseActivity
    {
        /// <summary>
        /// The first read creates the settings and stores them in ActivityAdjustmentSettings, so
        /// every later read returns that same instance.
        /// </summary>
        public override StandardAdjustmentBaseSettings StandardSettings => ActivityAdjustmentSettings ?? (ActivityAdjustmentSettings = new StandardAdjustmentSettings());

        /// <summary>
        /// This dereferences Specification, so it is meaningful only after
        /// OnInitializeSpecificationAsync has assigned it.
        /// </summary>
        public bool CanChangeReferenceWeight => StandardSettings.Specification.ReferenceWeight == null;

        public StandardAdjustmentActivity(IBalance balance, IBalanceModeManager balanceModeManager, IStandardAdjustment adjustment, ITestSpecificationProvider testSpecificationProvider, IRecordService recordService, IBuiltInWeights builtInWeights, ICore core) 
            : base(balance, balanceModeManager, adjustment, testSpecificationProvider, recordService, builtInWeights, core)
        { }

        /// <summary>
        /// The cast gives access to the SELDEVEX provider's query, which falls back to
        /// balance-derived values instead of throwing on most lookup errors.
        /// </summary>
        protected override async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
            => StandardSettings.Specification = await ((ITestSpecificationProvider)_testSpecificationProvider).GetSensitivityAdjustmentSpecification(cancellationToken);
    }
}
