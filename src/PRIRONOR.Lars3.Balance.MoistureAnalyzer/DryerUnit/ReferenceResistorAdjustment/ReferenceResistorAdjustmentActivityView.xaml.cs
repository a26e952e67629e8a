/*
 * Code-behind for the reference resistor adjustment view that only loads its XAML-defined content
 * through InitializeComponent.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.ReferenceResistorAdjustment
{
    public partial class ReferenceResistorAdjustmentActivityView : ActivityView
    {
        public ReferenceResistorAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
