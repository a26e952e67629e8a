using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DropLet.Adjustment.Sensitivity.ExternalUserSensitivity
{
	/// <summary>
	/// Interaction logic for ExternalUserSensitivityAdjustmentActivityView.xaml
	/// </summary>
	public partial class ExternalUserSensitivityAdjustmentActivityView : ActivityView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExternalUserSensitivityAdjustmentActivityView"/> class.
		/// </summary>
		public ExternalUserSensitivityAdjustmentActivityView()
		{
			// Loads the markup with the reference weight and conventional weight fields.
			InitializeComponent();
		}
	}
}
