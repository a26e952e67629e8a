/*
 * Code-behind for the eccentricity adjustment view, with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Eccentricity
{
	using System.Windows;
	using System.Windows.Controls;
	using BaseClasses.Eccentricity;
	using Style.Controls;

	public partial class EccentricityAdjustmentActivityView
	{
		public EccentricityAdjustmentActivityView()
		{
			// Builds the elements declared in the matching XAML, so they exist before anything
			// touches them.
			InitializeComponent();
		}
	}

}
