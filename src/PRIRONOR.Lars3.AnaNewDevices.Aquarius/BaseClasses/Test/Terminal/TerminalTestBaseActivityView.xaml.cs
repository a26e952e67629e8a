/*
 * WPF code-behind whose constructor only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Terminal
{
    public partial class TerminalTestBaseActivityView
    {
        public TerminalTestBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
