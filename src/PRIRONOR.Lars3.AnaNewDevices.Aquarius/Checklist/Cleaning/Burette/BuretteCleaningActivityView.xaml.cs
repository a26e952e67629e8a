/*
 * Code-behind for the burette cleaning view; it only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.Burette
{
    /// <summary>
    /// Interaction logic for BuretteCleaningActivityView.xaml
    /// </summary>
    public partial class BuretteCleaningActivityView : UserControl
    {
        #region constructor
        public BuretteCleaningActivityView()
        {
            // Builds the controls declared in the XAML; this must run first.
            InitializeComponent();
        }
        #endregion constructor
    }
}
