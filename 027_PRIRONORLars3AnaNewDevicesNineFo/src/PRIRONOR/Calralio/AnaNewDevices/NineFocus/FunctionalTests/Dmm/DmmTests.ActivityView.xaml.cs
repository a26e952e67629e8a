namespace PRIRONOR.Calralio.AnaNewDevices.NineFocus.FunctionalTests.Dmm {
    /// <summary>
    /// DmmTestsActivityView
    /// </summary>
    public partial class DmmTestsActivityView : PRIRONOR.Calralio.Style.Controls.ActivityView {
        public DmmTestsActivityView() {
            // Loads the XAML layout; named elements like MainWindow exist only afterwards.
            InitializeComponent();
        }
    }
}
