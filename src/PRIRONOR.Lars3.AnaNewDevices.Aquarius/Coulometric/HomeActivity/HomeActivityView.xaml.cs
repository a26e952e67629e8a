namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.HomeActivity
{
    /// <summary>
    /// Interaction logic for HomeActivityView.xaml
    /// </summary>
    public partial class HomeActivityView
    {
        /// <summary>
        /// Home page view.
        /// </summary>
        public HomeActivityView()
        {
            // Loads the XAML; required before the view is shown.
            InitializeComponent();
        }
    }
}
