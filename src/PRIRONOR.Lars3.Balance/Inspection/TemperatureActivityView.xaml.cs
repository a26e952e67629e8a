/*
 * Code-behind for the temperature view and its view model, both thin: the view only loads its
 * XAML, and the view model hands the activity to its base class.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance.BaseClasses.Inspection.Temperature;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public partial class TemperatureActivityView : UserControl
    {
        public TemperatureActivityView()
        {
            InitializeComponent();
        }
    }

    public class TemperatureActivityViewModel : TemperatureBaseActivityViewModel
    {
        public TemperatureActivityViewModel(TemperatureActivity activity) : base(activity)
        {
        }
    }
}
