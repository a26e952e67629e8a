/*
 * Code-behind for the DPumpV2 test view; its constructor only loads the XAML-defined controls.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DPumpV2
{
    /// <summary>
    /// Logique d'interaction pour DPumpV2TestActivityView.xaml
    /// </summary>
    public partial class DPumpV2TestActivityView : UserControl
    {
        public DPumpV2TestActivityView()
        {
            InitializeComponent();
        }
    }
}
