using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules
{
	/// <summary>
	/// Interaction logic for DefineModulesActivityView.xaml
	/// </summary>
	public partial class DefineModulesActivityView : UserControl
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DefineModulesActivityView()
		{
             // Loads the XAML markup; the markup declares no child elements, so this view shows
             // nothing of its own.
             InitializeComponent();
		}
	}
}
