/*
 * Code-behind for the external eccentricity test view that only loads its XAML-defined content in
 * the constructor.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.OemBalances.WKC.Test.Eccentricity
{
    public partial class ExternalEccentricityTestActivityView : UserControl
    {
        public ExternalEccentricityTestActivityView()
        {
            InitializeComponent();
        }
    }
}
