/*
 * Code-behind that turns a checked radio button into the view model's selected type-data set. It
 * matches the button's DataContext TDNR against the main sets first and then against the terminal
 * sets.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.TypeData
{
    /// <summary>
    /// Interaction logic for TypeDataActivityView.xaml
    /// </summary>
    public partial class TypeDataActivityView : ActivityView
    {
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            var button = (RadioButton) sender;
            var viewModel = ((TypeDataActivityViewModel) DataContext);

            // The selection is marked as not coming from the list before a set is chosen, even
            // when no set matches.
            viewModel.IsTypeDataSetFromList = false;

            if (viewModel.MainTypeDataSets != null && viewModel.MainTypeDataSets.Any(o => o.Tdnr == (Tdnr) button.DataContext))
            {
                viewModel.SelectedTypeDataSet = viewModel.MainTypeDataSets.First(o => o.Tdnr == (Tdnr) button.DataContext);
            }
            else if (viewModel.TerminalTypeDataSets != null)
            {
                // First throws if no terminal set has the button's TDNR; if both collections are
                // null, the selection is left unchanged.
                viewModel.SelectedTypeDataSet = viewModel.TerminalTypeDataSets.First(o => o.Tdnr == (Tdnr) button.DataContext);
            }
        }

        public TypeDataActivityView()
        {
            InitializeComponent();
        }
    }
}
