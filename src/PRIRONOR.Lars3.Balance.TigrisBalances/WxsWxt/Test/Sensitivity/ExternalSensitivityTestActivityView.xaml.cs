/*
 * Code-behind for the external sensitivity test view; it only loads its XAML component.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Test.Sensitivity
{
    public partial class ExternalSensitivityTestActivityView : UserControl
    {
        public ExternalSensitivityTestActivityView()
        {
            InitializeComponent();
        }
    }
}
