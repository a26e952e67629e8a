/*
 * Code-behind for the home view, whose constructor only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows.Controls;


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.HomeActivity
{
    /// <summary>
    /// Interaction logic for HomeActivityView.xaml
    /// </summary>
    public partial class HomeActivityView : UserControl
    {
        public HomeActivityView()
        {
            InitializeComponent();
        }
    }
}
