/*
 * Code-behind for the generator electrode test view; the constructor only loads its XAML layout
 * via InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.GeneratorElectrode
{
    /// <summary>
    /// Interaction logic for GeneratorElectrodeTestBaseActivityView.xaml
    /// </summary>
    public partial class GeneratorElectrodeTestBaseActivityView : UserControl
    {
        public GeneratorElectrodeTestBaseActivityView()
        {
            InitializeComponent();           
        }       
    }
}
