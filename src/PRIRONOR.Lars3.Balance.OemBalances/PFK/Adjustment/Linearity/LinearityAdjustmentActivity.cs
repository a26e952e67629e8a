/*
 * Activity that drives the PFK linearity adjustment. During initialization it sets the
 * adjustment's definition unit and loads the linearity specification, then takes the test weight
 * unit and the reference weight from that specification. Continue forwards a resume request to a
 * waiting adjustment, and Reset and Repeat clear the waiting state along with the base state. The
 * same adjustment object is reached both through the typed field and by casting the base
 * Adjustment property.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Linearity;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Linearity;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Linearity
{
    public class LinearityAdjustmentActivity : LinearityBaseAdjustmentActivity
    {
        private readonly ILinearityAdjustmentWithStepControl _linearityAdjustment;

        public bool IsWaitingToContinue => _linearityAdjustment.IsWaitingToContinue;

        public LinearityAdjustmentActivity(ILinearityAdjustmentWithStepControl adjustment, ITestSpecificationProvider testSpecificationProvider, IBuiltInWeights builtInWeights, ICore core, IBalanceModeManager balanceModeManager, IRecordService recordService, IBalance balance, IEventNotifier eventNotifier)
            : base(adjustment, testSpecificationProvider, builtInWeights, core, balanceModeManager, recordService, balance, eventNotifier)
        {
            _linearityAdjustment = adjustment;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            try
            {
                ((ILinearityAdjustmentWithStepControl)Adjustment).DefinitionUnit = await Balance.GetDefinitionUnitAsync(cancellationToken);
            }
            catch (Exception exception)
            {
                ((ILinearityAdjustmentWithStepControl)Adjustment).DefinitionUnit = Unit.Gram;
                Logger.Error(exception.Message);
            }

            // Clears any waiting flag left from an earlier run.
            _linearityAdjustment.Initialize();

        }

        protected override Task OnInitializeGetTestWeightUnitAsync(CancellationToken cancellationToken)
        {
            // Reads the unit from the specification that OnInitializeSpecificationAsync stores in
            // Settings.
            TestWeightUnit = ((LinearityAdjustmentSettings)Settings).Specification.Unit;
            return Task.FromResult(0);
        }

        protected override async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
        {
            var settings = (LinearityAdjustmentSettings)Settings;
            settings.Specification = await ((ITestSpecificationProvider)TestSpecificationProvider).GetLinearityAdjustmentSpecification(cancellationToken);
        }

        protected override void SetAdjustmentReferenceWeight()
        {
            ((ILinearityAdjustmentWithStepControl)Adjustment).ReferenceWeight = ((LinearityAdjustmentSettings)Settings).Specification.ReferenceWeight;
        }

        /// <summary>
        /// Because this method is async void, errors cannot reach the caller, so any exception from
        /// resuming is logged here instead.
        /// </summary>
        public async void Continue()
        {
            try
            {
                await _linearityAdjustment.Continue();
            }
            catch (Exception exception)
            {
                Logger.Error(exception.Message);
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Clears the waiting flag after the base reset, so a new run starts with no pending
            // continue.
            _linearityAdjustment.Initialize();
        }

        public override void Repeat()
        {
            base.Repeat();
            _linearityAdjustment.Initialize();
        }
    }
}
