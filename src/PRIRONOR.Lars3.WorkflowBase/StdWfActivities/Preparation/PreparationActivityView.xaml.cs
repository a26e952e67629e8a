/*
 * Code-behind for the preparation activity view; its constructor only loads the XAML-defined
 * layout.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.Preparation
{
    public partial class PreparationActivityView : ActivityView
    {
        #region Constructor 

        public PreparationActivityView()
        {
            InitializeComponent();
        }

        #endregion Constructor
    }
}
