using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.ConductivityInput
{
    /// <summary>
    ///     Interaction logic for <see cref="ConductivityInputBaseActivityView" />
    /// </summary>
    public partial class ConductivityInputBaseActivityView : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConductivityInputBaseActivityView()
        {
            // Builds the visual tree declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
