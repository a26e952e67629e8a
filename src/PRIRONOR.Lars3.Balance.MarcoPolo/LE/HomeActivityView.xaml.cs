/*
 * Code-behind for the home activity view; its constructor only builds the components declared in
 * the markup.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.LE
{
    /// <summary>
    /// Interaction logic for HomeActivityView.xaml
    /// </summary>
    public partial class HomeActivityView : ActivityView
    {
        public HomeActivityView()
        {
            InitializeComponent();
        }
    }
}
