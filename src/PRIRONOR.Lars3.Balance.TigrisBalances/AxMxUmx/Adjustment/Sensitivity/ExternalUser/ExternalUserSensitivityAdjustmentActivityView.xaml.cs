/*
 * Code-behind for the WPF view of the external-user sensitivity adjustment; it only loads its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalUser
{
	public partial class ExternalUserSensitivityAdjustmentActivityView : UserControl
	{
		public ExternalUserSensitivityAdjustmentActivityView()
		{
			InitializeComponent();
		}
	}
}
