/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.DirectConnect
{
    /// <summary>
    /// Interaction logic for DirectConnectMiraCalActivityView.xaml
    /// </summary>
    public partial class DirectConnectMiraCalActivityView : UserControl
    {
        public DirectConnectMiraCalActivityView()
        {
            InitializeComponent();
        }
    }
}
