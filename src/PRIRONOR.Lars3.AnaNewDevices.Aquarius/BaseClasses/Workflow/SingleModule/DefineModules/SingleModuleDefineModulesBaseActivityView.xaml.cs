/*
 * Code-behind for the single module definition view; besides building the XAML layout, it turns a
 * checked radio button into the view model's selected module type.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Style.Controls;
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules
{
    /// <summary>
    /// Interaction logic for SingleModuleDefineModulesBaseActivityView.xaml
    /// </summary>
    public partial class SingleModuleDefineModulesBaseActivityView : ActivityView
    {
        public SingleModuleDefineModulesBaseActivityView()
        {
            InitializeComponent();
        }

        private void OnChecked(object sender, RoutedEventArgs e)
        {
            // Expects each radio button's DataContext to be a ModuleType and the view's
            // DataContext to be this view model; either cast throws otherwise.
            RadioButton radioButton = (RadioButton)sender;
            ((SingleModuleDefineModulesBaseActivityViewModel)this.DataContext).SelectedModuleType = (ModuleType)radioButton.DataContext;
        }
    }
}
