/*
 * Code-behind for the PFK linearity adjustment view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Linearity
{
    public partial class LinearityAdjustmentActivityView : UserControl
    {
        public LinearityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
