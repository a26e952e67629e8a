/*
 * Code-behind for the visual checks view; the constructor loads the XAML-defined layout through
 * InitializeComponent and holds no other logic.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.VisualChecks
{
	/// <summary>
	/// Interaction logic for VisualChecksActivityView.xaml
	/// </summary>
	public partial class VisualChecksActivityView : ActivityView
    {
        public VisualChecksActivityView()
        {
            InitializeComponent();
        }
    }
}
