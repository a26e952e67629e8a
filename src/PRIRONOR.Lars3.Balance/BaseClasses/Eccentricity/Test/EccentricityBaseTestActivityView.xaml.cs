namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test
{
    using PRIRONOR.Lars3.Style.Controls;

    /// <summary>
    /// Interaction logic for EccentricityBaseTestActivityView.xaml
    /// </summary>
    public partial class EccentricityBaseTestActivityView : ActivityView
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="EccentricityBaseTestActivityView"/> class.
        /// </summary>
        public EccentricityBaseTestActivityView()
        {
            // Loads the XAML layout; the named controls exist only after this call.
            InitializeComponent();
        }
        #endregion
    }
}
