namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test
{
    /// <summary>
    /// View model of the eccentricity tests; all behaviour comes from the eccentricity base view
    /// model.
    /// </summary>
    public class EccentricityBaseTestActivityViewModel : EccentricityBaseActivityViewModel
    {
        public EccentricityBaseTestActivityViewModel(EccentricityBaseTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }
    }
}
