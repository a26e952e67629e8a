/*
 * Code-behind for the external user sensitivity adjustment view; its constructor only builds the
 * component tree defined in XAML.
 */
namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity
{
    /// <summary>
    /// Interaction logic for ExternalUserSensitivityAdjustmentActivityView.xaml
    /// </summary>
    public partial class ExternalUserSensitivityAdjustmentActivityView
    {
        public ExternalUserSensitivityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
