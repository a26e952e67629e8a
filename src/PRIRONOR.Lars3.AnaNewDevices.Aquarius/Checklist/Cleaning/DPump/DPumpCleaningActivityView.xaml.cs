/*
 * Code-behind for the DPump cleaning view; it only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.DPump
{
    /// <summary>
    /// Interaction logic for DPumpCleaningActivityView.xaml
    /// </summary>
    public partial class DPumpCleaningActivityView : UserControl
    {
        #region constructor
        public DPumpCleaningActivityView()
        {
            // Builds the controls declared in the XAML; this must run first.
            InitializeComponent();
        }
        #endregion constructor
    }
}
