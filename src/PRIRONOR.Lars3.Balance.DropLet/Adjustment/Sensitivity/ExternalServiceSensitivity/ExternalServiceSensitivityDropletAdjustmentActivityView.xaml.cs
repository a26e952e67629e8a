using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DropLet.Adjustment.Sensitivity.ExternalServiceSensitivity
{
	/// <summary>
	/// Interaction logic for ExternalServiceSensitivityDropletAdjustmentActivityView.xaml
	/// </summary>
	public partial class ExternalServiceSensitivityDropletAdjustmentActivityView : ActivityView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExternalServiceSensitivityDropletAdjustmentActivityView"/> class.
		/// </summary>
		public ExternalServiceSensitivityDropletAdjustmentActivityView()
		{
			// Loads the markup with the reference weight and conventional weight fields.
			InitializeComponent();
		}
	}
}
