/*
 * Code-behind for the service menu lock view; it only loads its XAML content.
 */
namespace PRIRONOR.Lars3.Balance.Inspection
{
    public partial class ServiceMenuLockActivityView
    {
        public ServiceMenuLockActivityView()
        {
            this.InitializeComponent();
        }
    }
}
