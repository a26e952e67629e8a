/*
 * Code-behind for the modify-data activity view; it only loads the XAML-defined component.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.ModifyData
{
    public partial class InMotionModifyDataActivityView : ActivityView
    {
        public InMotionModifyDataActivityView()
        {
            InitializeComponent();
        }
    }
}
