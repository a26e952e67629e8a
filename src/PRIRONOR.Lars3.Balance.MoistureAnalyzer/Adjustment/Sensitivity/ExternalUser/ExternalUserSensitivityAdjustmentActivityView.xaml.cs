/*
 * Code-behind for the analyzer's external sensitivity adjustment view. Its constructor only loads
 * the XAML layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Adjustment.Sensitivity.ExternalUser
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
