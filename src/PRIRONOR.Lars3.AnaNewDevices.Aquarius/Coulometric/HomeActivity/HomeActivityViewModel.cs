/*
 * View model for the coulometric home activity; it takes the concrete HomeActivity, the core and
 * the media manager and passes them unchanged to HomeBaseActivityViewModel.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.HomeActivity
{
    public class HomeActivityViewModel : HomeBaseActivityViewModel
    {
        public HomeActivityViewModel(HomeActivity activity, ICore core, IMediaManager mediaManager)
            : base(activity, core, mediaManager)
        {
        }
    }
}
