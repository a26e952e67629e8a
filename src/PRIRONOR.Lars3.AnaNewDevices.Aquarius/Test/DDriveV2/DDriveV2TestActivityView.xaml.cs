using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDriveV2
{
    /// <summary>
    /// View of the d-drive v2.0 test activity.
    /// </summary>
    public partial class DDriveV2TestActivityView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DDriveV2TestActivityView"/> class.
        /// </summary>
        public DDriveV2TestActivityView()
        {
            // Loads the compiled XAML; without it the view shows nothing and named elements stay
            // null.
            this.InitializeComponent();
        }
    }
}
