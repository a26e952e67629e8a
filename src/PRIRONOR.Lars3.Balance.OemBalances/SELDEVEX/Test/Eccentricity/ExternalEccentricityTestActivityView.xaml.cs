/*
 * Code-behind for the external eccentricity test view; it only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Test.Eccentricity
{
    public partial class ExternalEccentricityTestActivityView : UserControl
    {
        public ExternalEccentricityTestActivityView()
        {
            InitializeComponent();
        }
    }
}
