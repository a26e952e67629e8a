/*
 * Code-behind for the Aquarius module checklist view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist
{
    public partial class AquariusModuleChecklistBaseActivityView : UserControl
    {
        public AquariusModuleChecklistBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
