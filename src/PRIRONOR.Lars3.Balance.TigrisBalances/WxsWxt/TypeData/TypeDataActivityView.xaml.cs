/*
 * Code-behind that turns a checked TDNR radio button into the view model's selected type data set.
 */
using System.Linq;
using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.TypeData
{
    public partial class TypeDataActivityView : ActivityView
    {
        public TypeDataActivityView()
        {
            InitializeComponent();
        }

        private void ToggleButton_OnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            var button = (RadioButton) sender;
            var viewModel = (TypeDataActivityViewModel) DataContext;
            viewModel.IsTypeDataSetFromList = false;
            // The button's DataContext holds the Tdnr. Main sets are searched first, and terminal
            // sets are used only when the main sets are null or contain no match.
            if (viewModel.MainTypeDataSets != null && viewModel.MainTypeDataSets.Any(o => o.Tdnr == (Tdnr)button.DataContext))
            {
                viewModel.SelectedTypeDataSet = viewModel.MainTypeDataSets.First(o => o.Tdnr == (Tdnr)button.DataContext);
            }
            else if (viewModel.TerminalTypeDataSets != null)
                viewModel.SelectedTypeDataSet = viewModel.TerminalTypeDataSets.First(o => o.Tdnr == (Tdnr)button.DataContext);
        }
    }
}
