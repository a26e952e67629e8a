/*
 * Code-behind for the external service adjustment view, derived from ActivityView. Its constructor
 * only loads the XAML-defined layout through InitializeComponent.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.ExternalService
{
	public partial class ExternalServiceSensitivityAdjustmentActivityView : ActivityView
	{
		public ExternalServiceSensitivityAdjustmentActivityView()
		{
			InitializeComponent();
		}
	}
}
