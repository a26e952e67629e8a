/*
 * Code-behind for the standard adjustment XAML view, built on ActivityView; it only builds the
 * control's components.
 */
using PRIRONOR.Lars3.Style.Controls;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Standard
{
    /// <summary>
    /// Interaction logic for StandardAdjustmentActivityView.xaml
    /// </summary>
    public partial class StandardAdjustmentActivityView : ActivityView
    {
        public StandardAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
