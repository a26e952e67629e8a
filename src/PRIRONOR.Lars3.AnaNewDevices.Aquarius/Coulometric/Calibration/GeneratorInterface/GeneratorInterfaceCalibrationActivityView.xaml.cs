/*
 * Code-behind for the calibration view; its only work is loading the XAML layout via
 * InitializeComponent on construction.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Calibration.GeneratorInterface
{
    /// <summary>
    /// Interaction logic for GeneratorInterfaceCalibrationActivityView.xaml
    /// </summary>
    public partial class GeneratorInterfaceCalibrationActivityView : UserControl
    {
        public GeneratorInterfaceCalibrationActivityView()
        {
            InitializeComponent();
        }
    }
}
