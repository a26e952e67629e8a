/*
 * WPF code-behind for an ActivityView subclass whose constructor only loads the markup, so the
 * class adds no behavior of its own.
 */
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Style.Controls;
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    public partial class SampleChangerTestActivityView : Style.Controls.ActivityView
    {
        /// <summary>
        /// The layout is defined in XAML.
        /// </summary>
        public SampleChangerTestActivityView()
        {
            // Builds the elements declared in the markup, so any code added to this constructor
            // must come after this call to use them.
            InitializeComponent();
        }
    }
}
