/*
 * Code-behind for the HE temperature adjustment view; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.DryerUnit.TemperatureAdjustment
{
    public partial class TemperatureAdjustmentActivityView : UserControl
    {
        public TemperatureAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
