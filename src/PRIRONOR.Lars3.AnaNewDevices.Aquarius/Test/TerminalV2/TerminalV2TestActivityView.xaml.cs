/*
 * Code-behind for the TerminalV2 test view; the constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.TerminalV2
{
    public partial class TerminalV2TestActivityView : UserControl
    {
        public TerminalV2TestActivityView()
        {
            InitializeComponent();
        }
    }
}
