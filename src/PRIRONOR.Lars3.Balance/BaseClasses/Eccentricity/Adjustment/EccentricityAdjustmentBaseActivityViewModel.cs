namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment
{
    /// <summary>
    /// View model of the eccentricity adjustments; all behaviour comes from the eccentricity base
    /// view model.
    /// </summary>
    public class EccentricityAdjustmentBaseActivityViewModel : EccentricityBaseActivityViewModel
    {
        public EccentricityAdjustmentBaseActivityViewModel(EccentricityAdjustmentBaseActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }
    }
}
