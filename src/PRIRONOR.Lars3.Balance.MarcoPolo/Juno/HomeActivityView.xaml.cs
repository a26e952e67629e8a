/*
 * Code-behind for a WPF user control whose constructor loads its XAML layout.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    public partial class HomeActivityView : UserControl
    {
        public HomeActivityView()
        {
            InitializeComponent();
        }
    }
}
