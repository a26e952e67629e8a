/*
 * Code-behind for the cleaning activity view; it only loads the XAML-defined content.
 */
using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Cleaning
{
    public partial class CleaningActivityView : ActivityView
    {
        public CleaningActivityView()
        {
            InitializeComponent();
        }
    }
}
