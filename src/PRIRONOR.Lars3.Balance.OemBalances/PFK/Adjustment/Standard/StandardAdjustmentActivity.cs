/*
 * Wraps the step-controlled standard adjustment in an activity. It loads the sensitivity
 * adjustment specification into lazily created standard settings and allows the reference weight
 * to be changed only when the specification leaves it empty. The view model uses
 * IsWaitingToContinue and Continue to resume paused steps. The adjustment's waiting flag is
 * cleared after loading the specification and on Reset and Repeat.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Standard;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Standard;
using StandardAdjustmentSettings = PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment.StandardAdjustmentSettings;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Standard
{
    public class StandardAdjustmentActivity : OemStandardAdjustmentBaseActivity
    {
        // FIELDS
        private readonly IStandardAdjustmentWithStepControl _standardAdjustment;

        // PROPERTIES
        public override StandardAdjustmentBaseSettings StandardSettings => ActivityAdjustmentSettings ?? (ActivityAdjustmentSettings = new StandardAdjustmentSettings());
        /// <summary>
        /// Reading StandardSettings creates the settings if needed; the result is true only while
        /// the specification has no reference weight of its own.
        /// </summary>
        public bool CanChangeReferenceWeight => StandardSettings.Specification.ReferenceWeight == null;
        public bool IsWaitingToContinue => _standardAdjustment.IsWaitingToContinue;

        // CONSTRUCTORS
        public StandardAdjustmentActivity(
            IBalance balance, 
            IBalanceModeManager balanceModeManager,
            IStandardAdjustmentWithStepControl adjustment, 
            ITestSpecificationProvider testSpecificationProvider, 
            IRecordService recordService,
            IBuiltInWeights builtInWeights, 
            ICore core) : 
            base(balance, balanceModeManager, adjustment, testSpecificationProvider, recordService, builtInWeights, core)
        {
            // Kept under the step-control interface for Continue, Initialize and
            // IsWaitingToContinue.
            _standardAdjustment = adjustment;
        }

        // PROTECTED METHODS
        protected override async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
        {
            StandardSettings.Specification = await _testSpecificationProvider.GetSensitivityAdjustmentSpecification(cancellationToken);
            // Runs right after the specification is loaded, so this activity clears the waiting
            // flag at specification time.
            _standardAdjustment.Initialize();
        }

        // PUBLIC METHODS
        public async void Continue()
        {
            // The adjustment already converts CommandFailedException into a failed result; this
            // catch covers anything else.
            try
            {
                await _standardAdjustment.Continue();
            }
            catch (Exception)
            {
                // A failure here is not rethrown, as nothing can observe it from an async void method.
            }
        }

        public override void Reset()
        {
            // Called after the base reset so a continue left pending by the previous run is
            // dropped.
            base.Reset();
            _standardAdjustment.Initialize();
        }

        public override void Repeat()
        {
            // Same order as Reset: the base repeat first, then the adjustment's waiting flag.
            base.Repeat();
            _standardAdjustment.Initialize();
        }
    }
}
