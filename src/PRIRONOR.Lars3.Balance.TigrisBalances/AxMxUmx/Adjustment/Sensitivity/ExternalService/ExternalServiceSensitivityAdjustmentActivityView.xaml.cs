/*
 * Code-behind for the WPF view of the external-service sensitivity adjustment; it only loads the
 * XAML markup through InitializeComponent.
 */
using PRIRONOR.Lars3.Style.Controls;
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalService
{
    public partial class ExternalServiceSensitivityAdjustmentActivityView : ActivityView
    {
        public ExternalServiceSensitivityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
