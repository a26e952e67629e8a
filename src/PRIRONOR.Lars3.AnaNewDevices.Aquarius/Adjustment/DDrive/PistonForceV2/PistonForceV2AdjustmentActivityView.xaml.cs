/*
 * Code-behind for the piston force V2 adjustment view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonForceV2
{
    public partial class PistonForceV2AdjustmentActivityView : UserControl
    {
        public PistonForceV2AdjustmentActivityView()
        {
            InitializeComponent();
        }
    }
}
