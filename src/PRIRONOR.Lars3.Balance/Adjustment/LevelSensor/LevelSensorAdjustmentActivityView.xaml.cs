/*
 * Code-behind for the level sensor adjustment view, which only loads its XAML content.
 */
namespace PRIRONOR.Lars3.Balance.Adjustment.LevelSensor
{
    using System.Windows.Controls;

    public partial class LevelSensorAdjustmentActivityView : UserControl
    {
        public LevelSensorAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
