using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceProvider
{
    /// <summary>
    /// View for a service provider activity.
    /// </summary>
    public partial class ServiceProviderActivityView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceProviderActivityView"/> class.
        /// </summary>
        public ServiceProviderActivityView()
        {
            // Loads the compiled XAML for the service provider view.
            InitializeComponent();
        }
    }
}
