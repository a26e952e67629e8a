/*
 * Code-behind that only loads the XAML layout of the series test activity view.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal
{
	public partial class InternalRepeatabilitySeriesBaseTestActivityView
	{
		public InternalRepeatabilitySeriesBaseTestActivityView()
		{
			this.InitializeComponent();
		}
	}
}
