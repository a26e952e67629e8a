/*
 * Code-behind for the direct-connect view, whose constructor only loads its XAML markup through
 * InitializeComponent; the rest comes from ActivityView and the markup.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DirectConnect
{
    /// <summary>
    /// Interaction logic for DirectConnectMiraCalActivityView.xaml
    /// </summary>
    public partial class DirectConnectMiraCalActivityView : ActivityView
    {
        #region Construction
        public DirectConnectMiraCalActivityView()
        {
            InitializeComponent();
        }
        #endregion Construction
    }
}
