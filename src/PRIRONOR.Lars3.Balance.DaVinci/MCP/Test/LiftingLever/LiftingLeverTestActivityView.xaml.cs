/*
 * Loads the lifting lever view's markup and sets the view as its own DataContext.
 */
namespace PRIRONOR.Lars3.Balance.DaVinci.MCP.Test.LiftingLever {
    public partial class LiftingLeverTestActivityView {
        public LiftingLeverTestActivityView() {
            InitializeComponent();
            DataContext = this;
        }
    }
}
