/*
 * Code-behind that just loads the XAML layout of the mainboard exchange view.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.MainboardExchange
{
    public partial class MainboardExchangeActivityView : UserControl
    {
        public MainboardExchangeActivityView()
        {
            InitializeComponent();
        }
    }
}
