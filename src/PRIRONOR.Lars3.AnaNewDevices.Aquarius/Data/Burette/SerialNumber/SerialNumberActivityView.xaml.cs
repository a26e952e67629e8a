/*
 * Code-behind for the burette serial number view; the constructor only loads the XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SerialNumber
{
    /// <summary>
    /// Interaction logic for SerialNumberActivityView.xaml
    /// </summary>
    public partial class SerialNumberActivityView : UserControl
    {
        public SerialNumberActivityView()
        {
            InitializeComponent();
        }
    }
}
