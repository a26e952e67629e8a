/*
 * Loads the XAML-defined layout for the modify-multiple-data activity; the code-behind has no
 * logic of its own.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData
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
