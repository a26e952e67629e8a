/*
 * Code-behind for the adjustment view; its only work is loading the XAML layout via
 * InitializeComponent on construction.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Adjustment.GeneratorInterface
{
    /// <summary>
    /// Interaction logic for GeneratorInterfaceAdjustmentActivityView.xaml
    /// </summary>
    public partial class GeneratorInterfaceAdjustmentActivityView : UserControl
    {
        public GeneratorInterfaceAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
