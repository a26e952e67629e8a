/*
 * Code-behind for the HE temperature test view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.DryerUnit.TemperatureTest
{
    public partial class TemperatureTestActivityView : UserControl
    {
        public TemperatureTestActivityView()
        {
            InitializeComponent();
        }
    }
}
