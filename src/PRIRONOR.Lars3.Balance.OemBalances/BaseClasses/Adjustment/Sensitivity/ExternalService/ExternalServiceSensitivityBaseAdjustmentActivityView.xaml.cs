using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalService
{
	/// <summary>Interaction logic for <see cref="ExternalServiceSensitivityBaseAdjustmentActivityView"/>.</summary>
	public partial class ExternalServiceSensitivityBaseAdjustmentActivityView : ActivityView
	{
		/// <summary>Initializes a new instance of the <see cref="ExternalServiceSensitivityBaseAdjustmentActivityView"/> class.</summary>
		public ExternalServiceSensitivityBaseAdjustmentActivityView()
		{
			// Loads the XAML that declares the reference weight fields and their unit labels.
			InitializeComponent();
		}
	}
}
