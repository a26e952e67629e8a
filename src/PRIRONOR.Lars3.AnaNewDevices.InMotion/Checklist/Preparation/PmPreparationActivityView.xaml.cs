/*
 * Code-behind for the preventive-maintenance preparation view; the constructor only loads the
 * XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Preparation
{
    public partial class PmPreparationActivityView : UserControl
    {

        #region PmPreparationActivityView


        public PmPreparationActivityView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
