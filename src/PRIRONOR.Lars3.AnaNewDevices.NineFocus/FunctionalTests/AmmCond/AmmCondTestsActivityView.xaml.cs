/*
 * Code-behind whose one handler moves keyboard focus to DetectEventsCbModuleSelector after any
 * selection change.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.AmmCond
{
    public partial class AmmCondTestsActivityView
    {
        public AmmCondTestsActivityView()
        {
            InitializeComponent();
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
             DetectEventsCbModuleSelector.Focus();
        }
    }
}
