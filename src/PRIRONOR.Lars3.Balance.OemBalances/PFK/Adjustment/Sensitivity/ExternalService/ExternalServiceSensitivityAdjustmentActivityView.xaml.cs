/*
 * Code-behind for the external-service sensitivity adjustment XAML view; it only builds the
 * control's components.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalService
{
    /// <summary>
    /// Interaction logic for ExternalServiceSensitivityAdjustmentActivityView.xaml
    /// </summary>
    public partial class ExternalServiceSensitivityAdjustmentActivityView : UserControl
    {
        public ExternalServiceSensitivityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
