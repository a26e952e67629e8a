/*
 * Code-behind for the TerminalV2 test view; the constructor only loads its XAML layout via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.TerminalV2
{
    /// <summary>
    /// Interaction logic for TerminalV2TestBaseActivityView.xaml
    /// </summary>
    public partial class TerminalV2TestBaseActivityView : UserControl
    {
        public TerminalV2TestBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
