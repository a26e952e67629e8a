using PRIRONOR.Calralio.Style.Controls;

namespace PRIRONOR.Calralio.AnaNewDevices.InMotion.BaseClasses.ModifyData
{
    public partial class InMotionModifyDataActivityView : ActivityView
    {
        /// <summary>
        /// View content is supplied entirely by the ActivityView base.
        /// </summary>
        public InMotionModifyDataActivityView()
        {
            InitializeComponent();
        }
    }
}
