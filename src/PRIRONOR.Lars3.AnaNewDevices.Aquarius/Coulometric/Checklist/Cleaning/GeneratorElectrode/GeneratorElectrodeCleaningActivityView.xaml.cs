/*
 * Code-behind for the electrode cleaning view; its constructor only calls InitializeComponent,
 * which loads the markup-defined controls.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.Cleaning.GeneratorElectrode
{
    /// <summary>
    /// Interaction logic for GeneratorElectrodeCleaningActivityView.xaml
    /// </summary>
    public partial class GeneratorElectrodeCleaningActivityView
    {
        public GeneratorElectrodeCleaningActivityView()
        {
            InitializeComponent();
        }
    }
}
