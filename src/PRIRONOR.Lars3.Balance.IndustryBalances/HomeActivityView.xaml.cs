/*
 * Code-behind for the home activity view; the constructor only loads the XAML layout through
 * InitializeComponent.
 */
using PRIRONOR.Lars3.Balance.Home;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.IndustryBalances
{
    public partial class HomeActivityView
        : ActivityView
    {
        public HomeActivityView()
        {
            InitializeComponent();
        }
    }
}
