namespace PRIRONOR.Lars3.Balance.MarcoPolo
{
    using System.Collections.Generic;
    using Juno;

    /// <summary>
    /// Start-screen model of the MarcoPolo balances: the balance home items plus the usage counters
    /// that only some terminals report. Here they are not known (null); the Juno model returns the
    /// values its balance state read.
    /// </summary>
    public class HomeActivityViewModel : Home.HomeActivityViewModel
    {
        public HomeActivityViewModel(HomeActivity activity, ICore core, IMediaManager mediaManager)
            : base(activity, core, mediaManager)
        {
        }

        public virtual string TotalLoadSinceLastService => null;

        public virtual string UnitsUsedForWeighing => null;

        public virtual string LftKeyPressed => null;

        public virtual string NumberOfActiveWeighingProfiles => null;

        public virtual string NumberOfDifferentUsersLoggedIn => null;

        public virtual IEnumerable<InterfaceUsageCounter> InterfaceUsageCounters => null;
    }
}
