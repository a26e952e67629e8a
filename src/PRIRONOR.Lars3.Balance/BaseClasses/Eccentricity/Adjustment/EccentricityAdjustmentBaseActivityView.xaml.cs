/*
 * Code-behind for the eccentricity adjustment view: the constructor only loads the XAML layout
 * through InitializeComponent, and any further behavior comes from the ActivityView base or the
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Adjustment
{
    /// <summary>
    /// Interaction logic for EccentricityAdjustmentBaseActivityView.xaml
    /// </summary>
    public partial class EccentricityAdjustmentBaseActivityView : ActivityView
    {
        public EccentricityAdjustmentBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
