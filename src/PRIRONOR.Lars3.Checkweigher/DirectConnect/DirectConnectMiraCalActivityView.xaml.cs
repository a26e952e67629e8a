/*
 * Code-behind for the MiraCal activity view; the constructor only loads the components defined in
 * XAML.
 */
using PRIRONOR.Lars3.Balance.DirectConnect;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Checkweigher.DirectConnect
{
    public partial class DirectConnectMiraCalActivityView : ActivityView
    {
        #region Constructors
        public DirectConnectMiraCalActivityView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
