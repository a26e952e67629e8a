/*
 * Code-behind for the display's WPF view; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.BalanceDisplay
{
    public partial class BalanceDisplayView : UserControl
    {
        public BalanceDisplayView()
        {
            InitializeComponent();
        }
    }
}
