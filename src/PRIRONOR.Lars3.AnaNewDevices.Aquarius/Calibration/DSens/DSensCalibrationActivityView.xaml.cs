/*
 * Code-behind for the DSens calibration view; it only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens
{
    /// <summary>
    /// Interaction logic for DSensCalibrationActivityView.xaml
    /// </summary>
    public partial class DSensCalibrationActivityView : UserControl
    {
        public DSensCalibrationActivityView()
        {
            InitializeComponent();
        }
    }
}
