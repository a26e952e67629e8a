/*
 * Code-behind for the functional-test define-modules view; the constructor only loads the
 * markup-defined layout and adds no logic.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.DefineModules
{
    /// <summary>
    /// Interaction logic for DefineModulesActivityView.xaml
    /// </summary>
    public partial class DefineModulesActivityView : UserControl
    {
        public DefineModulesActivityView()
        {
            InitializeComponent();
        }
    }
}
