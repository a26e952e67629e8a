/*
 * Code-behind for the cleaning checklist view; the constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.Cleaning
{
	/// <summary>
	/// Interaction logic for CleaningActivityView.xaml
	/// </summary>
    public partial class CleaningActivityView : ActivityView
    {
        public CleaningActivityView()
        {
            InitializeComponent();
        }
    }
}
