/*
 * Code-behind for the single-module electrode test view; the constructor only calls
 * InitializeComponent to load the markup-defined content.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode.SingleModule
{
    /// <summary>
    /// Interaction logic for GeneratorElectrodeTestSingleModuleActivityView.xaml
    /// </summary>
    public partial class GeneratorElectrodeTestSingleModuleActivityView
    {
        public GeneratorElectrodeTestSingleModuleActivityView()
        {
            InitializeComponent();
        }
    }
}
