using PRIRONOR.Calralio.Balance.DaVinci.Properties;
using PRIRONOR.Calralio.Style.Controls;
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Calralio.Balance.DaVinci.Quantos
{
    public partial class SampleChangerTestActivityView : Style.Controls.ActivityView
    {
        /// <summary>
        /// The layout is defined in XAML.
        /// </summary>
        public SampleChangerTestActivityView()
        {
            InitializeComponent();
        }
    }
}
