using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.ConductivityTempInput
{
    /// <summary>
    ///     Interaction logic for <see cref="ConductivityTempInputBaseActivityView" />
    /// </summary>
    public partial class ConductivityTempInputBaseActivityView : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConductivityTempInputBaseActivityView()
        {
            // Builds the visual tree declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
