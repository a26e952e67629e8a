using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.DropLet.Inspection
{
  /// <summary>
  /// Interaction logic for SerialNumberActivityView.xaml
  /// </summary>
	public partial class SerialNumberActivityView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SerialNumberActivityView" /> class.
    /// </summary>
    public SerialNumberActivityView()
    {
      // Loads the markup; the view is an empty grid, so all content comes from the base activity
      // and view model.
      InitializeComponent();
    }
  }
}
