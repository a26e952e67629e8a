/*
 * Code-behind for the level-sensitivity adjustment view; its constructor only loads the layout
 * defined in XAML by calling InitializeComponent.
 */
using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity
{
    /// <summary>
    /// Interaction logic for LevelSensitivityAdjustmentActivityView.xaml
    /// </summary>
    public partial class LevelSensitivityAdjustmentActivityView : ActivityView
    {
        public LevelSensitivityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
