/*
 * Code-behind for the burette test view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette
{
    public partial class BuretteTestActivityView : UserControl
    {
        public BuretteTestActivityView()
        {
            InitializeComponent();
        }
    }
}
