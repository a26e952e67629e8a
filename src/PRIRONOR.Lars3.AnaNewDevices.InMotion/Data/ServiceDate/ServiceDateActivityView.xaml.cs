/*
 * Code-behind for the service date view; it only loads its markup and has no logic of its own.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.ServiceDate
{
    /// <summary>
    /// Interaction logic for ServiceDateActivityView.xaml
    /// </summary>
    public partial class ServiceDateActivityView : UserControl
    {
        public ServiceDateActivityView()
        {
            InitializeComponent();
        }
    }
}
