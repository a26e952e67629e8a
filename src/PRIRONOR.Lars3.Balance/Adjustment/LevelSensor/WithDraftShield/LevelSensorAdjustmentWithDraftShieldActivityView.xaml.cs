/*
 * Code-behind for the draft shield level sensor view, which only loads its XAML content.
 */
namespace PRIRONOR.Lars3.Balance.Adjustment.LevelSensor.WithDraftShield
{
    using System.Windows.Controls;

    public partial class LevelSensorAdjustmentWithDraftShieldActivityView : UserControl
    {
        public LevelSensorAdjustmentWithDraftShieldActivityView()
        {
            InitializeComponent();
        }
    }
}
