/*
 * Code-behind for the external service sensitivity adjustment view; its constructor only builds
 * the component tree defined in XAML.
 */
namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity
{
    /// <summary>
    /// Interaction logic for ExternalServiceSensitivityAdjustmentActivityView.xaml
    /// </summary>
    public partial class ExternalServiceSensitivityAdjustmentActivityView
    {
        public ExternalServiceSensitivityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
