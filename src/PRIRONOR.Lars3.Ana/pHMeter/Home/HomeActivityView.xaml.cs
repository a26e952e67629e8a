/*
 * Code-behind for the home view that only loads its XAML-defined components.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Ana.pHMeter.Home
{
    public partial class HomeActivityView : ActivityView
    {
        public HomeActivityView()
        {
            InitializeComponent();
        }
    }
}
