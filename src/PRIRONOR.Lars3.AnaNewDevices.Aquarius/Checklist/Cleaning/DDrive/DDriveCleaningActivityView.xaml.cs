/*
 * Code-behind for the DDrive cleaning view; it only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.DDrive
{
    /// <summary>
    /// Interaction logic for DDriveCleaningActivityView.xaml
    /// </summary>
    public partial class DDriveCleaningActivityView : UserControl
    {
        #region constructor
        public DDriveCleaningActivityView()
        {
            // Builds the controls declared in the XAML; this must run first.
            InitializeComponent();
        }
        #endregion constructor
    }
}
