/*
 * View model for the load cell data activity. It hands the activity and media manager to the base
 * class and keeps its own Logger.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Balance.DropLet.LoadCellData
{
  public class LoadCellDataActivityViewModel : LoadCellDataBaseActivityViewModel
  {
    protected Logger Logger = new Logger();
    public LoadCellDataActivityViewModel(LoadCellDataActivity activity, IMediaManager mediaManager)
      : base(activity, mediaManager)
    {
    }
  }
}
