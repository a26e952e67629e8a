/*
 * Code-behind for the burette test view; the constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Burette
{
    /// <summary>
    /// Interaction logic for BuretteTestBaseActivityView.xaml
    /// </summary>
    public partial class BuretteTestBaseActivityView : UserControl
    {
        public BuretteTestBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
