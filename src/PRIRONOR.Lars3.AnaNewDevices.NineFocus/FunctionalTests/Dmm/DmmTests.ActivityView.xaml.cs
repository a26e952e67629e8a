/*
 * Code-behind for a view derived from ActivityView; it adds no behaviour beyond its XAML markup.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.Dmm {
    /// <summary>
    /// DmmTestsActivityView
    /// </summary>
    public partial class DmmTestsActivityView : PRIRONOR.Lars3.Style.Controls.ActivityView {
        public DmmTestsActivityView() {
            // Builds the content declared in the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
