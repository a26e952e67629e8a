namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.InternalService
{
    using Adjustment.Sensitivity.InternalService;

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
    }
}
