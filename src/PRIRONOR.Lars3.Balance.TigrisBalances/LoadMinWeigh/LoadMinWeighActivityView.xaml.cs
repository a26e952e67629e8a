/*
 * Code-behind that copies radio-button and delete-button choices into the view model held in
 * DataContext, matching list entries by their integer Id.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
    /// <summary>
    /// Interaction logic for LoadMinWeighActivityView.xaml
    /// </summary>
    public partial class LoadMinWeighActivityView : ActivityView
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public LoadMinWeighActivityView()
        {
            InitializeComponent();
        }

        private void MinWeighData_OnChecked(object sender, RoutedEventArgs e)
        {
            var radioButton = (RadioButton)sender;
            var viewModel = (LoadMinWeighActivityViewModel)this.DataContext;
            if (viewModel.MinWeighDataList != null && viewModel.MinWeighDataList.Count > 0)
            {
                // The radio button's DataContext holds the entry Id; First throws if no entry has
                // it, while a null or empty list skips the selection.
                viewModel.SelectedMinWeighData = viewModel.MinWeighDataList.First(x => x.Id == (int)radioButton.DataContext);
            }
        }

        private void ButtonDeleteMinWeigh_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var viewModel = (LoadMinWeighActivityViewModel)this.DataContext;
            // The Id comes from the button's CommandParameter and is stored only when a list entry
            // has that Id, so an unknown Id leaves MinWeighIdToDelete unchanged.
            if (viewModel.MinWeighDataList != null && viewModel.MinWeighDataList.Any(o => o.Id == (int)btn.CommandParameter))
            {
                viewModel.MinWeighIdToDelete = (int)btn.CommandParameter;
            }
        }
    };
}
