/*
 * Code-behind for the minimum-weighing view. The delete button's integer CommandParameter is
 * copied to the view model's MinWeighIdToDelete only when the list holds an entry with that Id.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.LoadMinWeigh
{
    public partial class LoadMinWeighActivityView
    {
        public LoadMinWeighActivityView()
        {
            InitializeComponent();
        }

        private void ButtonDeleteMinWeigh_OnClick(object sender, RoutedEventArgs e)
        {
            var clickedButton = (Button)sender;
            var viewModel = (LoadMinWeighActivityViewModel)DataContext;
            // The casts throw if DataContext or CommandParameter has another type.
            if (viewModel.MinWeighDataList != null && viewModel.MinWeighDataList.Any(o => o.Id == (int)clickedButton.CommandParameter))
            {
                viewModel.MinWeighIdToDelete = (int)clickedButton.CommandParameter;
            }
        }
    }
}
