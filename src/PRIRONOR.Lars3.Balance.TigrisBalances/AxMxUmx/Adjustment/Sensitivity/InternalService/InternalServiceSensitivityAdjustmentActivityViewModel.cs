namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.InternalService
{
    using Adjustment.Sensitivity.InternalService;
    using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

    /// <summary>
    /// View model for the Sensitivity using internal service activity
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class InternalServiceSensitivityAdjustmentActivityViewModel :
        PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivityViewModel
    {
        /// <summary>
        /// Adds nothing to the base view model; it exists so the container resolves this balance
        /// family's activity type.
        /// </summary>
        public InternalServiceSensitivityAdjustmentActivityViewModel(
            InternalServiceSensitivityAdjustmentActivity activity,
            IEventNotifier              eventNotifier)
            : base(activity, eventNotifier)
        {

        }

        /// <summary>
        /// The adjustment ends in Completed, from where Proceed finishes it (with its record).
        /// </summary>
        public override bool CanProceed()
        {
            return Activity.State == SensitivityAdjustmentState.Completed || base.CanProceed();
        }

        public override string ProceedLabel =>
            Activity.State == SensitivityAdjustmentState.Completed ? PRIRONOR.Lars3.Balance.Properties.Text.Finish : base.ProceedLabel;

        protected override void Proceed()
        {
            if (Activity.State == SensitivityAdjustmentState.Completed)
            {
                Activity.Finish();
                return;
            }

            base.Proceed();
        }
    }
}
