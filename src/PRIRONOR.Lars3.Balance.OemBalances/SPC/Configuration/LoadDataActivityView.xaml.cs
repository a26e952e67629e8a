/*
 * Code-behind for the load-data activity view; its only work is building the XAML-defined content
 * in the constructor.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.SPC.Configuration
{
    /// <summary>
    /// Interaction logic for LoadDataActivityView.xaml
    /// </summary>
    public partial class LoadDataActivityView : ActivityView
    {
        public LoadDataActivityView()
        {
            InitializeComponent();
        }
    }
}
