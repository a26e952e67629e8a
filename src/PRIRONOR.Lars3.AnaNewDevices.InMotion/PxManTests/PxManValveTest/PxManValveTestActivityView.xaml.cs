/*
 * Code-behind for the valve test view: it loads the XAML and makes the view its own DataContext,
 * so bindings resolve against the view's members.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManValveTest
{
    /// <summary>
    ///     Interaction logic for PxManValveTestActivityView.xaml
    /// </summary>
    public partial class PxManValveTestActivityView : ActivityView
    {
        #region constructor
        public PxManValveTestActivityView()
        {
            InitializeComponent();
            DataContext = this;
        }
        #endregion constructor
    }
}
