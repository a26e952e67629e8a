namespace PRIRONOR.Lars3.Balance.Inspection
{
    /// <summary>
    /// Interaction logic for ServiceProviderActivityView.xaml
    /// </summary>
    public partial class ServiceProviderActivityView
    {
        /// <summary>
        /// Creates the view and loads its XAML layout.
        /// </summary>
        public ServiceProviderActivityView()
        {
            InitializeComponent();
        }
    }
}
