/*
 * Code-behind for the WPF view of the internal-service sensitivity adjustment; it only loads its
 * XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.InternalService
{
    public partial class InternalServiceSensitivityAdjustmentActivityView : UserControl
    {
        public InternalServiceSensitivityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
