/*
 * Code-behind for the single-module terminal test view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.TerminalV2.SingleModule
{
    public partial class TerminalV2TestActivityView : UserControl
    {
        public TerminalV2TestActivityView()
        {
            InitializeComponent();
        }
    }
}
