/*
 * Code-behind for the preparation view; the constructor just loads its XAML content through
 * InitializeComponent.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Preparation
{
	public partial class PreparationActivityView
	{

		#region PreparationActivityView


		public PreparationActivityView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
