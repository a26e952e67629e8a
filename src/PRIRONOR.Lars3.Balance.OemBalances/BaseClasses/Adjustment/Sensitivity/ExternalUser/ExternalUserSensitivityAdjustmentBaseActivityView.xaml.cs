/*
 * Code-behind for the external user sensitivity adjustment view; it only loads the XAML-defined
 * layout.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser
{
    /// <summary>
    /// Interaction logic for ExternalUserSensitivityAdjustmentBaseActivityView.xaml
    /// </summary>
    public partial class ExternalUserSensitivityAdjustmentBaseActivityView : ActivityView
    {
        public ExternalUserSensitivityAdjustmentBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
