/*
 * Code-behind for the functional checks view; the constructor loads the XAML-defined layout
 * through InitializeComponent and adds no further behavior.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.FunctionalChecks
{
	/// <summary>
	/// Interaction logic for FunctionalChecksActivityView.xaml
	/// </summary>
	public partial class FunctionalChecksActivityView : ActivityView
    {
        public FunctionalChecksActivityView()
        {
            InitializeComponent();
        }
    }
}
