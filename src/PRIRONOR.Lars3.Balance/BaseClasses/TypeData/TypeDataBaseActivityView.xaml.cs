/*
 * Turns the radio button for a TDNR into a type data set selection: it looks the TDNR up in the
 * main sets first, then in the terminal sets, and clears the view model's list-selection flag.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    public partial class TypeDataBaseActivityView : ActivityView
    {
        public TypeDataBaseActivityView()
        {
            InitializeComponent();
        }

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            var button = (RadioButton)sender;
            var vm = (TypeDataBaseActivityViewModel)DataContext;

            vm.IsTypeDataSetFromList = false;
            if (vm.MainTypeDataSets != null && vm.MainTypeDataSets.Any(o => o.Tdnr == (Tdnr)button.DataContext))
            {
                vm.SelectedTypeDataSet = vm.MainTypeDataSets.First(o => o.Tdnr == (Tdnr)button.DataContext);
            }
            else if (vm.TerminalTypeDataSets != null)
            {
                // First throws if no terminal set has this TDNR, and this lookup runs only when
                // the main sets lack it.
                vm.SelectedTypeDataSet = vm.TerminalTypeDataSets.First(o => o.Tdnr == (Tdnr)button.DataContext);
            }
        }
    }
}
