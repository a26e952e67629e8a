/*
 * Code-behind for the visual-inspection view; the constructor just loads its XAML content through
 * InitializeComponent.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.VisualInspection
{
	public partial class VisualInspectionActivityView
	{

		#region VisualInspectionActivityView


		public VisualInspectionActivityView()
		{
			InitializeComponent();
		}

		#endregion

	}
}
