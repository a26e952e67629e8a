/*
 * Code-behind whose constructor only loads the view's XAML-defined content through
 * InitializeComponent.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingSteps
{
	public partial class ClosingStepsActivityView : ActivityView
	{
		public ClosingStepsActivityView()
		{
			InitializeComponent();
		}
	}
}
