/*
 * Code-behind for the hoover activity view; it only loads its XAML-defined component.
 */
using PRIRONOR.Lars3.Style.Controls;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Diagnostics.Hoover
{
    public partial class HooverActivityView : ActivityView
    {
        public HooverActivityView()
        {
            InitializeComponent();
        }
    }
}
