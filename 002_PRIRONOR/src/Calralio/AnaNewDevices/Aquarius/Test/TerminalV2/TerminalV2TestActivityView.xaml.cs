using System.Windows.Controls;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.Test.TerminalV2
{
    public partial class TerminalV2TestActivityView : UserControl
    {
        /// <summary>
        /// Empty view that only loads its XAML.
        /// </summary>
        public TerminalV2TestActivityView()
        {
            InitializeComponent();
        }
    }
}
