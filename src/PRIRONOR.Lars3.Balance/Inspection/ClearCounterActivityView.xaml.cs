/*
 * Code-behind for the counter-clearing view; it only loads its XAML content.
 */
namespace PRIRONOR.Lars3.Balance.Inspection
{
    using System.Windows.Controls;

    public partial class ClearCounterActivityView
    {
        public ClearCounterActivityView()
        {
            this.InitializeComponent();
        }
    }
}
