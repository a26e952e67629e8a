using System.Windows.Controls;

namespace PRIRONOR.Lars3.Ana.pHMeter.Inspection
{
    // ReSharper disable once IdentifierTypo
    /// <summary>
    ///     Interaction logic for SerialNumberActivityView.xaml
    /// </summary>
    public partial class SerialNumberActivityView : UserControl
    {
        #region Constructor

        /// <summary>
        /// The XAML declares no content; the view takes whatever the base view model renders.
        /// </summary>
        public SerialNumberActivityView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
