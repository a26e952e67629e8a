using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.DropLet.CreateSmartCheckReport
{
	/// <summary>
	/// Interaction logic for CreateSmartCheckReportActivityView.xaml
	/// </summary>
	public partial class CreateSmartCheckReportActivityView : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CreateSmartCheckReportActivityView"/> class.
		/// </summary>
		public CreateSmartCheckReportActivityView()
		{
			// Loads the markup; the view holds no controls of its own.
			InitializeComponent();
		}
	}
}
