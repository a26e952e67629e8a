/*
 * Code-behind for the history-export activity view; it only loads its markup.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data.HistoryExport
{
	public partial class HistoryExportActivityView : ActivityView
	{
		public HistoryExportActivityView()
		{
			InitializeComponent();
		}
	}
}
