using PRIRONOR.Calralio.Style.Controls;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData
{
    public partial class ModifyMultipleDataActivityView : ActivityView
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public ModifyMultipleDataActivityView()
        {
            InitializeComponent();
        }
    }
}
