/*
 * Code-behind for the rinsing station adjustment view: it loads its XAML, then sets itself as its
 * own binding source.
 */
using System.Windows;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.RinsingStation
{
    public partial class RinsingStationAdjustmentActivityView
    {
        public RinsingStationAdjustmentActivityView()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
