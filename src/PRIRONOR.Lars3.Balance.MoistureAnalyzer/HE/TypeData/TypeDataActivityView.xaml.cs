/*
 * Code-behind for the HE type data view. Checking a radio button selects the main type data set
 * whose Tdnr matches the button's DataContext.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.TypeData
{
    public partial class TypeDataActivityView : ActivityView
    {
        public TypeDataActivityView()
        {
            InitializeComponent();
        }

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            var button = (RadioButton)sender;
            var model = (TypeDataActivityViewModel)this.DataContext;
            model.IsTypeDataSetFromList = false;
            // The list flag is cleared even when no set matches, and SelectedTypeDataSet then
            // keeps its previous value.
            if(model.MainTypeDataSets != null &&  model.MainTypeDataSets.Any(o => o.Tdnr == (Tdnr)button.DataContext))
                model.SelectedTypeDataSet = model.MainTypeDataSets.First(o=>o.Tdnr == (Tdnr)button.DataContext);
        }
    }
}
