/*
 * Code-behind for the external-user sensitivity adjustment XAML view; it only builds the control's
 * components.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalUser
{
    /// <summary>
    /// Interaction logic for ExternalUserSensitivityAdjustmentActivityView.xaml
    /// </summary>
    public partial class ExternalUserSensitivityAdjustmentActivityView : UserControl
    {
        public ExternalUserSensitivityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
