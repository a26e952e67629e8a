/*
 * Code-behind for the internal repeatability test view; it only loads its XAML component.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Test.Repeatability.Internal
{
    public partial class InternalRepeatabilityTestActivityView : UserControl
    {
        public InternalRepeatabilityTestActivityView()
        {
            InitializeComponent();
        }
    }
}
