using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Linearity
{
	/// <summary>Interaction logic for <see cref="LinearityBaseAdjustmentActivityView"/>.</summary>
	public partial class LinearityBaseAdjustmentActivityView : ActivityView
	{
		/// <summary>Initializes a new instance of the <see cref="LinearityBaseAdjustmentActivityView"/> class.</summary>
		public LinearityBaseAdjustmentActivityView()
		{
			// Loads the XAML for this view.
			InitializeComponent();
		}
	}
}
