/*
 * Juno home-screen view model whose statistics properties read directly from the activity's
 * JunoBalanceState. Each getter returns whatever JunoBalanceState.UpdateState last stored, so a
 * value may be null when it has not been read yet or its read failed.
 */
namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    using System;
    using System.Collections.Generic;

    public class HomeActivityViewModel : MarcoPolo.HomeActivityViewModel
    {
        private readonly JunoBalanceState _junoBalanceState;

        public HomeActivityViewModel(HomeActivity activity, ICore core, IMediaManager mediaManager)
            : base(activity, core, mediaManager)
        {
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }

            // The cast requires the activity's state object to be a JunoBalanceState; any other
            // type throws InvalidCastException here.
            _junoBalanceState = (JunoBalanceState)activity.MarcoPoloBalanceState;
        }

        public override string TotalLoadSinceLastService
        {
            get
            {
                return _junoBalanceState.TotalLoadSinceLastService;
            }
        }

        public override string UnitsUsedForWeighing
        {
            get
            {
                return _junoBalanceState.UnitsUsed;
            }
        }

        public override string LftKeyPressed
        {
            get
            {
                return _junoBalanceState.TotalNumberOfLftKeyPresses;
            }
        }

        public override string NumberOfActiveWeighingProfiles
        {
            get
            {
                return _junoBalanceState.TotalNumberOfActiveWeighingProfiles;
            }
        }

        public override string NumberOfDifferentUsersLoggedIn
        {
            get
            {
                return _junoBalanceState.TotalNumberOfUsersLoggedIn;
            }
        }

        public override IEnumerable<InterfaceUsageCounter> InterfaceUsageCounters
        {
            get
            {
                // Returns the state's list object itself, which UpdateState replaces with a new
                // list on each successful counter read.
                return _junoBalanceState.InterfaceUsageCounters;
            }
        }
    }
}
