/*
 * Code-behind for the D-Drive counters view; its constructor only calls InitializeComponent to
 * build the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DDrive.SetCounters
{
    /// <summary>
    /// Interaction logic for SetCountersActivityView.xaml
    /// </summary>
    public partial class SetCountersActivityView : UserControl
    {
        public SetCountersActivityView()
        {
            this.InitializeComponent();
        }
    }
}
