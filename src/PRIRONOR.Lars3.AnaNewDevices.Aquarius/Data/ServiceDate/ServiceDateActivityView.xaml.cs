using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceDate
{
    /// <summary>
    /// View for a service date activity.
    /// </summary>
    public partial class ServiceDateActivityView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDateActivityView"/> class.
        /// </summary>
        public ServiceDateActivityView()
        {
            // Loads the compiled XAML for the service date view.
            InitializeComponent();
        }
    }
}
