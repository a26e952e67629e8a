/*
 * Code-behind for the DRAVOLIA home view; it only loads its XAML layout.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA
{
    public partial class HomeActivityView : ActivityView
    {
        public HomeActivityView()
        {
            InitializeComponent();
        }
    }
}
