/*
 * Code-behind for the differential linearity test screen; it only loads the view defined in its
 * markup.
 */
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Differential
{
    public partial class LinearityDifferentialBaseTestActivityView : ActivityView
    {
        public LinearityDifferentialBaseTestActivityView()
        {
            InitializeComponent();
        }
    }
}
