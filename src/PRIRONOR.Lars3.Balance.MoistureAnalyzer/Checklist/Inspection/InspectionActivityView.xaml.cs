/*
 * Code-behind for the analyzer's inspection checklist view, an ActivityView whose constructor only
 * loads the XAML layout through InitializeComponent.
 */
using PRIRONOR.Lars3.Style.Controls;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Checklist.Inspection
{
    /// <summary>
    /// Interaction logic for InspectionActivityView.xaml
    /// </summary>
    public partial class InspectionActivityView : ActivityView
    {
        public InspectionActivityView()
        {
            InitializeComponent();
        }
    }
}
