/*
 * Code-behind for the sensitivity adjustment view; it only loads the XAML-defined layout.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Adjustment.Standard
{
    public partial class StandardAdjustmentActivityView : ActivityView
    {
        public StandardAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
