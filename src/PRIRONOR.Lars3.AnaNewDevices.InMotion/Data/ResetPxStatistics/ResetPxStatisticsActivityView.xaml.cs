/*
 * Code-behind for the reset statistics view. After loading its markup, the constructor makes the
 * view its own DataContext.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.ResetPxStatistics
{
    /// <summary>
    /// Interaction logic for ResetPxStatisticsActivityView.xaml
    /// </summary>
    public partial class ResetPxStatisticsActivityView : ActivityView
    {
        public ResetPxStatisticsActivityView()
        {
            InitializeComponent();
            this.DataContext = this;
        }
    }
}
