/*
 * Home screen view model that takes the Aquarius HomeActivity, core and media manager and passes
 * them unchanged to HomeBaseActivityViewModel.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity;


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.HomeActivity
{
    public class HomeActivityViewModel : HomeBaseActivityViewModel
    {
        public HomeActivityViewModel(HomeActivity activity, ICore core, IMediaManager mediaManager)
            : base(activity, core, mediaManager)
        {
        }
    }
}
