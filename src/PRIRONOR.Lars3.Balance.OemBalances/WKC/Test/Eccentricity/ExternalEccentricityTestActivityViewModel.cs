/*
 * View model for the external eccentricity test that passes the activity, notifier and media
 * manager to the base and always hides the SOP test procedures link.
 */
using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;

namespace PRIRONOR.Lars3.Balance.OemBalances.WKC.Test.Eccentricity
{
    public class ExternalEccentricityTestActivityViewModel : EccentricityBaseTestActivityViewModel
    {
        public override bool SopTestProceduresLinkVisible => false;

        public ExternalEccentricityTestActivityViewModel(
            [NotNull] ExternalEccentricityTestActivity activity,
            [NotNull] IEventNotifier eventNotifier,
            [NotNull] IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }
    }
}
