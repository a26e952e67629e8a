/*
 * Code-behind for the internal service adjustment view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.InternalService
{
	public partial class InternalServiceSensitivityAdjustmentActivityView : UserControl
	{
		public InternalServiceSensitivityAdjustmentActivityView()
		{
			InitializeComponent();
		}
	}
}
