namespace PRIRONOR.Lars3.Balance.Inspection
{
    /// <summary>
    /// Interaction logic for FactoryLanguageActivityView.xaml
    /// </summary>
    public partial class FactoryLanguageActivityView
    {
        /// <summary>
        /// Creates the view and loads its XAML layout.
        /// </summary>
        public FactoryLanguageActivityView()
        {
            InitializeComponent();
        }
    }
}
