/*
 * Code-behind for the minimum weighing load view; its constructor only builds the components
 * declared in the markup.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh
{
    /// <summary>
    /// Interaction logic for LoadMinWeighActivityView.xaml
    /// </summary>
    public partial class LoadMinWeighActivityView : ActivityView
    {
        public LoadMinWeighActivityView()
        {
            InitializeComponent();
        }
    }
}
