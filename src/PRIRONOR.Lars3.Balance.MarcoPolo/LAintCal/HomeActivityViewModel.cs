/*
 * Subclasses the shared MarcoPolo home view model for LAintCal unchanged, forwarding every
 * constructor argument to the base.
 */
using PRIRONOR.Lars3;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.LAintCal
{
	public class HomeActivityViewModel : PRIRONOR.Lars3.Balance.MarcoPolo.HomeActivityViewModel
	{

		public HomeActivityViewModel(HomeActivity activity, ICore core ,IMediaManager mediaManager) : base(activity,core, mediaManager)
		{
		}		
	}
}
