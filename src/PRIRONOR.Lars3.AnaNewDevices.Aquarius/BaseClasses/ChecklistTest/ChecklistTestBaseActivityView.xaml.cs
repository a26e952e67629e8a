using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    /// <summary>
    /// Interaction logic for ChecklistTestBaseActivityView.xaml
    /// </summary>
    public partial class ChecklistTestBaseActivityView: ActivityView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistTestBaseActivityView" /> class.
        /// </summary>
        public ChecklistTestBaseActivityView()
        {
            // Loads the XAML for this view; without it the view has no named elements or bindings.
            InitializeComponent();
        }
    }
}
