/*
 * Code-behind for the calibration activity view; the constructor only loads the layout defined in
 * the XAML file.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    /// <summary>
    ///     Interaction logic for CalibrationBaseActivityView.xaml
    /// </summary>
    public partial class CalibrationBaseActivityView : ActivityView
    {
        public CalibrationBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
