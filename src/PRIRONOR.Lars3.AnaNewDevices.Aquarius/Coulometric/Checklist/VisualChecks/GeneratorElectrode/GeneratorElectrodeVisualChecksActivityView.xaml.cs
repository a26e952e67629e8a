/*
 * Code-behind for the electrode visual-checks view; the constructor does nothing beyond
 * InitializeComponent, so the layout comes from the markup.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.VisualChecks.GeneratorElectrode
{
    /// <summary>
    /// Interaction logic for GeneratorElectrodeVisualChecksActivityView.xaml
    /// </summary>
    public partial class GeneratorElectrodeVisualChecksActivityView
    {
        public GeneratorElectrodeVisualChecksActivityView()
        {
            InitializeComponent();
        }
    }
}
