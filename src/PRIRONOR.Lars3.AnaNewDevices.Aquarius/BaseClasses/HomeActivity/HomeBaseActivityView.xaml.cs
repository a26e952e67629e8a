/*
 * Code-behind for the home activity view; its constructor only loads the content defined in XAML.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity
{
    /// <summary>
    /// Interaction logic for HomeBaseActivityView.xaml
    /// </summary>
    public partial class HomeBaseActivityView : ActivityView
    {
        public HomeBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
