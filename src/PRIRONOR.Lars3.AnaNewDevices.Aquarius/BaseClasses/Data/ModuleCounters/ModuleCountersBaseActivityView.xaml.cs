/*
 * Code-behind for a WPF user control whose constructor only loads the XAML-defined content through
 * InitializeComponent. The class is excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters
{
    /// <summary>
    /// Interaction logic for ModuleCountersBaseActivityView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ModuleCountersBaseActivityView : UserControl
    {
        public ModuleCountersBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
