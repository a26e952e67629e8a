/*
 * Subclasses the shared MarcoPolo home view model unchanged, passing all three constructor
 * arguments to the base.
 */
using PRIRONOR.Lars3;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.LA
{
	public class HomeActivityViewModel : PRIRONOR.Lars3.Balance.MarcoPolo.HomeActivityViewModel
	{

		public HomeActivityViewModel(HomeActivity activity, ICore core ,IMediaManager mediaManager) : base(activity, core, mediaManager)
		{
		}		
	}
}
