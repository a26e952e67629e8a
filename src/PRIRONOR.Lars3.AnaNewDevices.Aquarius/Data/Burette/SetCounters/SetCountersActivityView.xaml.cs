/*
 * Code-behind for the burette counters view; the constructor only runs InitializeComponent to
 * build the XAML layout.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetCounters
{
    /// <summary>
    /// Interaction logic for SetCountersActivityView.xaml
    /// </summary>
    public partial class SetCountersActivityView : UserControl
    {
        public SetCountersActivityView()
        {
            InitializeComponent();
        }
    }
}
